/*
 * Links one customer to one auction by their integer IDs.
 */
namespace VelriTor.Models
{
    public class Habilitacao
    {
        public int HabilitacaoId { get; set; }
        public int ClienteId { get; set; }
        public int LeilaoId { get; set; }
    }
}
