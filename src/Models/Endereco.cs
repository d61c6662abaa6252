/*
 * Location record; NomeLocal and Telefone are the names EnderecoCell binds to, and the coordinates
 * and the map link are kept as strings.
 */
namespace VelriTor.Models
{
    public class Endereco
    {
        public int Id { get; set; }
        public string NomeLocal { get; set; }
        public string Logradouro { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Estado { get; set; }
        public string Telefone { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string MapaUrl { get; set; }
    }
}
