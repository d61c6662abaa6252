/*
 * Customer record with approval state, a refusal reason, and the Habilitacao entries that link the
 * customer to auctions.
 */
using System.Collections.Generic;

namespace VelriTor.Models
{
    public class Cliente
    {
        public int ClienteId { get; set; }
        public string Nome { get; set; }
        public string Apelido { get; set; }
        public string Email { get; set; }
        public bool Aprovado { get; set; }
        public string MotivoRecusa { get; set; }
        public List<Habilitacao> Habilitacoes { get; set; }
    }
}
