/*
 * Bid record; ValorLance, Apelido and DataLance are the names LanceCell binds to. Values and dates
 * are held as strings, and LeilaoId is a string here, unlike the int in Leilao.
 */
namespace VelriTor.Models
{
    public class Lance
    {
        public string LeilaoId { get; set; }
        public string LoteNumero { get; set; }
        public string ValorLance { get; set; }
        public string DataLance { get; set; }
        public int ClienteId { get; set; }
        public string Apelido { get; set; }
        public bool ClienteHabilitado { get; set; }
        public bool ClienteLancaSucata { get; set; }
        public string ClienteLanceStatus { get; set; }
        public string StatusLote { get; set; }
    }
}
