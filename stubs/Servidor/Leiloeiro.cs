/*
 * The web service stand-in's data (read from dados.json, kept in memory) and its rules: auctions,
 * clients, lots, bids, automatic bids and enabling. Money is text as the app shows it (pt-BR).
 */
using System.Globalization;
using System.Net;
using System.Text.Json;
using VelriTor.Models;

namespace VelriTor.Servidor
{
    public class ClienteDados : Cliente
    {
        public string Senha { get; set; }
        public bool LancaSucata { get; set; }
    }

    public class LeilaoDados : Leilao
    {
        public int Tipo { get; set; }
    }

    public class LoteDados : Lote
    {
        public bool Sucata { get; set; }
    }

    public class LanceDados
    {
        public int LeilaoId { get; set; }
        public string LoteNumero { get; set; }
        public int ClienteId { get; set; }
        public string Apelido { get; set; }
        public decimal Valor { get; set; }
        public DateTime Data { get; set; }
    }

    public class LimiteAutomatico
    {
        public LoteDados Lote { get; set; }
        public ClienteDados Cliente { get; set; }
        public decimal Limite { get; set; }
    }

    public class Leiloeiro
    {
        const int Aberto = 1;
        static readonly CultureInfo br = new CultureInfo("pt-BR");

        public List<ClienteDados> Clientes { get; set; }
        public List<LeilaoDados> Leiloes { get; set; }
        public List<LoteDados> Lotes { get; set; }
        public List<LanceDados> Lances { get; set; }
        readonly List<LimiteAutomatico> limites = new List<LimiteAutomatico>();

        public static Leiloeiro Carregar(string arquivo)
        {
            var leiloeiro = JsonSerializer.Deserialize<Leiloeiro>(File.ReadAllText(arquivo));
            foreach (var lote in leiloeiro.Lotes)
            {
                foreach (var texto in typeof(Lote).GetProperties().Where(p => p.PropertyType == typeof(string)))
                    texto.SetValue(lote, texto.GetValue(lote) ?? "");
                lote.DataLeilao = leiloeiro.Leilao(lote.LeilaoId).DataLeilao;
                foreach (var foto in lote.Fotos)
                {
                    foto.LeilaoId = lote.LeilaoId;
                    foto.LoteNumero = lote.LoteNumero;
                }
            }
            return leiloeiro;
        }

        public static string Moeda(decimal valor) => valor.ToString("C", br);

        static bool LerValor(string texto, out decimal valor) => decimal.TryParse(texto, NumberStyles.Currency, br, out valor);

        static decimal Valor(string texto) => decimal.Parse(texto, NumberStyles.Currency, br);

        LeilaoDados Leilao(int leilaoId) => Leiloes.FirstOrDefault(l => l.LeilaoId == leilaoId);

        ClienteDados Cliente(string clienteId) => Clientes.FirstOrDefault(c => c.ClienteId.ToString() == clienteId);

        LoteDados Lote(string leilaoId, string numero) => Lotes.FirstOrDefault(l => l.LeilaoId.ToString() == leilaoId && l.LoteNumero == numero);

        List<LanceDados> LancesDo(LoteDados lote) => Lances
            .Where(l => l.LeilaoId == lote.LeilaoId && l.LoteNumero == lote.LoteNumero)
            .OrderByDescending(l => l.Valor).ThenByDescending(l => l.Data).ToList();

        string Status(LoteDados lote)
        {
            if (Leilao(lote.LeilaoId).StatusId != Aberto)
                return "Encerrado";
            return LancesDo(lote).Count > 0 ? "Em disputa" : "Aberto para lances";
        }

        // ---- auctions and clients ----

        // filtro: the app's Filtros, 0 to 2 the open auctions of that kind, 3 (Encerrados) the closed ones.
        public List<Leilao> Agenda(int filtro) => Leiloes
            .Where(l => filtro == 3 ? l.StatusId != Aberto : l.StatusId == Aberto && l.Tipo == filtro)
            .ToList<Leilao>();

        public Cliente Login(string apelido, string senha)
        {
            var cliente = Clientes.FirstOrDefault(c => c.Apelido == apelido && c.Senha == senha);
            if (cliente == null)
                return new Cliente { Habilitacoes = new List<Habilitacao>() };
            return new Cliente
            {
                ClienteId = cliente.ClienteId,
                Nome = cliente.Nome,
                Apelido = cliente.Apelido,
                Email = cliente.Email,
                Aprovado = cliente.Aprovado,
                MotivoRecusa = cliente.MotivoRecusa,
                Habilitacoes = cliente.Habilitacoes.ToList()
            };
        }

        public string RecuperarSenha(string email)
        {
            var cliente = Clientes.FirstOrDefault(c => string.Equals(c.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (cliente == null)
                return "O e-mail " + email + " não está cadastrado.";
            Console.WriteLine("[e-mail] para " + cliente.Email + ": Sua senha de acesso é " + cliente.Senha);
            return "Sua senha foi enviada para o e-mail " + cliente.Email + ".";
        }

        public string EnviarContato(string nome, string email, string mensagem)
        {
            if (string.IsNullOrWhiteSpace(nome) || string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(mensagem))
                return "Por favor, preencha o nome, o e-mail e a mensagem.";
            Console.WriteLine("[e-mail] contato de " + nome + " <" + email + ">: " + mensagem);
            return "Obrigado pelo contato, " + nome + "! Responderemos em breve.";
        }

        public Habilitacao Habilitar(string leilaoId, string clienteId)
        {
            var cliente = Cliente(clienteId);
            var leilao = Leiloes.FirstOrDefault(l => l.LeilaoId.ToString() == leilaoId);
            if (cliente == null || !cliente.Aprovado || leilao == null)
                return new Habilitacao();
            var habilitacao = cliente.Habilitacoes.FirstOrDefault(h => h.LeilaoId == leilao.LeilaoId);
            if (habilitacao == null)
            {
                habilitacao = new Habilitacao
                {
                    HabilitacaoId = Clientes.SelectMany(c => c.Habilitacoes).Select(h => h.HabilitacaoId).DefaultIfEmpty().Max() + 1,
                    ClienteId = cliente.ClienteId,
                    LeilaoId = leilao.LeilaoId
                };
                cliente.Habilitacoes.Add(habilitacao);
            }
            return habilitacao;
        }

        public (int, string) Pregao(string token)
        {
            var partes = token.Split('&');
            var cliente = partes.Length >= 4 ? Cliente(partes[1]) : null;
            var valido = cliente != null && cliente.Apelido == partes[3]
                && cliente.Habilitacoes.Any(h => h.LeilaoId.ToString() == partes[0] && h.HabilitacaoId.ToString() == partes[2]);
            if (!valido)
                return (403, "<html><body><h1>Acesso negado</h1><p>Token de pregão inválido.</p></body></html>");
            var leilao = Leilao(int.Parse(partes[0]));
            return (200, "<html><body><h1>Pregão ao vivo</h1><p>" + WebUtility.HtmlEncode(leilao.Descricao + " - " + leilao.DataLeilao)
                + "</p><p>Cliente: " + WebUtility.HtmlEncode(cliente.Apelido) + "</p></body></html>");
        }

        // ---- lots and bids ----

        public List<Lote> ListarLotes(int leilaoId) => Lotes.Where(l => l.LeilaoId == leilaoId).Select(Atualizado).ToList();

        public List<Lote> Buscar(string texto) => Lotes
            .Where(l => Leilao(l.LeilaoId).StatusId == Aberto && l.Descricao.Contains(texto ?? "", StringComparison.OrdinalIgnoreCase))
            .Select(Atualizado).ToList();

        Lote Atualizado(LoteDados lote)
        {
            var maior = LancesDo(lote).FirstOrDefault();
            lote.StatusId = Leilao(lote.LeilaoId).StatusId;
            lote.StatusLote = Status(lote);
            lote.ImagemSource = lote.Fotos.FirstOrDefault()?.ImagemSource ?? "";
            lote.LanceValor = lote.MaiorValor = maior == null ? "" : Moeda(maior.Valor);
            lote.LanceApelido = maior?.Apelido ?? "";
            lote.LanceCliente = maior?.ClienteId.ToString() ?? "";
            lote.LanceData = maior?.Data.ToString("dd/MM/yyyy HH:mm:ss") ?? "";
            return lote;
        }

        public List<Foto> ListarFotos(string leilaoId, string numero) => Lote(leilaoId, numero)?.Fotos ?? new List<Foto>();

        public List<Lance> ListarLances(string leilaoId, string numero)
        {
            var lote = Lote(leilaoId, numero);
            if (lote == null)
                return new List<Lance>();
            var status = Status(lote);
            return LancesDo(lote).Select(l => new Lance
            {
                LeilaoId = l.LeilaoId.ToString(),
                LoteNumero = l.LoteNumero,
                ValorLance = Moeda(l.Valor),
                DataLance = l.Data.ToString("dd/MM/yyyy HH:mm:ss"),
                ClienteId = l.ClienteId,
                Apelido = l.Apelido,
                StatusLote = status
            }).ToList();
        }

        Lance Resposta(LoteDados lote, ClienteDados cliente, bool habilitado, bool lancaSucata, string status) => new Lance
        {
            LeilaoId = lote.LeilaoId.ToString(),
            LoteNumero = lote.LoteNumero,
            ClienteId = cliente.ClienteId,
            Apelido = cliente.Apelido,
            ClienteHabilitado = habilitado,
            ClienteLancaSucata = lancaSucata,
            ClienteLanceStatus = status,
            StatusLote = Status(lote)
        };

        // The checks that a bid and an automatic bid share; null when the client may bid on the lot.
        Lance Recusa(LoteDados lote, ClienteDados cliente)
        {
            if (lote == null || cliente == null)
                return new Lance { ClienteLanceStatus = "Lance não efetuado." };
            if (Leilao(lote.LeilaoId).StatusId != Aberto)
                return Resposta(lote, cliente, true, true, "Leilão encerrado: este lote não aceita mais lances.");
            if (!cliente.Habilitacoes.Any(h => h.LeilaoId == lote.LeilaoId))
                return Resposta(lote, cliente, false, true, "Você ainda não está habilitado para este leilão.");
            if (lote.Sucata && !cliente.LancaSucata)
                return Resposta(lote, cliente, true, false, "Seu cadastro não permite lances em lotes de sucata.");
            return null;
        }

        public Lance Lancar(string leilaoId, string numero, string clienteId)
        {
            var lote = Lote(leilaoId, numero);
            var cliente = Cliente(clienteId);
            var recusa = Recusa(lote, cliente);
            if (recusa != null)
                return recusa;
            var maior = LancesDo(lote).FirstOrDefault();
            var valor = maior == null ? Valor(lote.ValorInicial) : maior.Valor + Valor(lote.ValorIncremento);
            Registrar(lote, cliente, valor);
            ResponderAutomaticos(lote);
            maior = LancesDo(lote).First();
            var status = maior.ClienteId == cliente.ClienteId
                ? "Lance de " + Moeda(valor) + " efetuado com sucesso!"
                : "Lance de " + Moeda(valor) + " efetuado, mas superado por um lance automático de " + Moeda(maior.Valor) + ".";
            var resposta = Resposta(lote, cliente, true, true, status);
            resposta.ValorLance = Moeda(valor);
            return resposta;
        }

        void Registrar(LoteDados lote, ClienteDados cliente, decimal valor)
        {
            Lances.Add(new LanceDados
            {
                LeilaoId = lote.LeilaoId,
                LoteNumero = lote.LoteNumero,
                ClienteId = cliente.ClienteId,
                Apelido = cliente.Apelido,
                Valor = valor,
                Data = DateTime.Now
            });
        }

        // Whenever a bid passes another client's, the stand-in bids for them at the highest plus the
        // increment while that stays within their limit; on a tie the limit saved first wins.
        void ResponderAutomaticos(LoteDados lote)
        {
            while (true)
            {
                var maior = LancesDo(lote).FirstOrDefault();
                if (maior == null)
                    return;
                var proximo = maior.Valor + Valor(lote.ValorIncremento);
                var limite = limites.FirstOrDefault(l => l.Lote == lote && l.Cliente.ClienteId != maior.ClienteId && l.Limite >= proximo);
                if (limite == null)
                    return;
                Registrar(lote, limite.Cliente, proximo);
            }
        }

        public Lance LancarAutomatico(string leilaoId, string numero, string clienteId, string valorLance)
        {
            var lote = Lote(leilaoId, numero);
            var cliente = Cliente(clienteId);
            var recusa = Recusa(lote, cliente);
            if (recusa != null)
                return recusa;
            if (!LerValor(valorLance, out decimal limite))
                return Resposta(lote, cliente, true, true, "Valor inválido: " + valorLance + ".");
            var maior = LancesDo(lote).FirstOrDefault();
            if (maior == null && limite < Valor(lote.ValorInicial))
                return Resposta(lote, cliente, true, true, "O valor limite deve ser de pelo menos " + lote.ValorInicial + ".");
            if (maior != null && limite <= maior.Valor)
                return Resposta(lote, cliente, true, true, "O valor limite deve ser maior que o lance atual de " + Moeda(maior.Valor) + ".");
            limites.RemoveAll(DoCliente(lote, cliente));
            limites.Add(new LimiteAutomatico { Lote = lote, Cliente = cliente, Limite = limite });
            ResponderAutomaticos(lote);
            return Resposta(lote, cliente, true, true, "Lance automático gravado: o sistema lançará por você até " + Moeda(limite) + ".");
        }

        static Predicate<LimiteAutomatico> DoCliente(LoteDados lote, ClienteDados cliente) => l => l.Lote == lote && l.Cliente == cliente;

        public string LimiteGravado(string leilaoId, string numero, string clienteId)
        {
            var limite = limites.Find(DoCliente(Lote(leilaoId, numero), Cliente(clienteId)));
            return limite == null ? "" : limite.Limite.ToString("N2", br);
        }

        public string RemoverLimite(string leilaoId, string numero, string clienteId)
        {
            var removidos = limites.RemoveAll(DoCliente(Lote(leilaoId, numero), Cliente(clienteId)));
            return removidos > 0 ? "1" : "0";
        }
    }
}
