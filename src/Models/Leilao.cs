/*
 * Auction record with an integer status ID beside a status text; dates, the closing day and the
 * closing hour are stored as strings, so any date arithmetic must parse them first.
 */
namespace VelriTor.Models
{
    public class Leilao
    {
        public int LeilaoId { get; set; }
        public int StatusId { get; set; }
        public string Dia { get; set; }
        public string DataLeilao { get; set; }
        public string DataFecha { get; set; }
        public string HoraFecha { get; set; }
        public string Descricao { get; set; }
        public string Resumo { get; set; }
        public string TipoLeilao { get; set; }
        public string StatusLeilao { get; set; }
        public string LocalLeilao { get; set; }
        public string ImagemSource { get; set; }
    }
}
