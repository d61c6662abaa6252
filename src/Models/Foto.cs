/*
 * Photo reference tied to an auction and to a lot number held as text.
 */
namespace VelriTor.Models
{
    public class Foto
    {
        public int LeilaoId { get; set; }
        public string LoteNumero { get; set; }
        public string ImagemSource { get; set; }
    }
}
