/*
 * Lot record with money values held as strings and the latest bid spread over the Lance* fields;
 * Fotos, Lances and UltimoLance hold the related photos, the bid history and the last bid as an
 * object.
 */
using System.Collections.Generic;

namespace VelriTor.Models
{
    public class Lote
    {
        public int LoteId { get; set; }
        public int LeilaoId { get; set; }
        public int StatusId { get; set; }
        /// <summary>
        /// Integer copy of the lot number, usable for numeric ordering where the string LoteNumero
        /// would sort character by character.
        /// </summary>
        public int LoteNumeroInteiro { get; set; }
        public string LoteNumero { get; set; }
        public string DataLeilao { get; set; }
        public string Descricao { get; set; }
        public string Observacoes { get; set; }
        public string ValorMinimo { get; set; }
        public string ValorInicial { get; set; }
        public string ValorIncremento { get; set; }
        public string LanceValor { get; set; }
        public string LanceCliente { get; set; }
        public string LanceData { get; set; }
        public string LanceApelido { get; set; }
        public string StatusLote { get; set; }
        public string MaiorValor { get; set; }
        public string ImagemSource { get; set; }
        public string InfoIlustrativo { get; set; }
        public string InfoDespesa { get; set; }
        public string InfoRemocao { get; set; }
        public string InfoVisita { get; set; }

        public List<Foto> Fotos { get; set; }
        public List<Lance> Lances { get; set; }
        public Lance UltimoLance { get; set; }
    }
}
