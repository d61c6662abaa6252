/*
 * Each test builds its own Servico, points a Telefone at its addresses and reaches screens by taps
 * from Home, checking their text. Some steps act as another client by posting straight to the
 * service, count its requests, or point the static App.webservice elsewhere and set it back before
 * going on.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;
using Xunit;

namespace VelriTor.Tests
{
    // Lots, bids, automatic bids, enabling and the live room, from the home screen against the stand-in.
    public class LotesTests
    {
        const string Seguradoras = "seguradoras", Veiculos = "botaoVeiculos.jpg";

        /// <summary>
        /// Taps from Home down to one lot: the auctions button, a category button, the auction,
        /// then the row that starts with "Lote: " and the number. Returns the lot's screen.
        /// </summary>
        static string AbrirLote(Telefone telefone, string botao, string leilao, string lote)
        {
            telefone.Tocar("(Leilões)");
            telefone.Tocar(botao);
            telefone.Tocar(leilao);
            return telefone.Tocar("Lote: " + lote);
        }

        [Fact]
        public void LotesDoLeilaoEBusca()
        {
            using var servico = new Servico();
            using var telefone = new Telefone(servico.Enderecos);
            telefone.Tocar("(Leilões)");
            telefone.Tocar(Veiculos);
            var lotes = telefone.Tocar(Seguradoras);
            Assert.Contains("=== 22/12/2026 - 10:00 ===", lotes);
            Assert.Contains("Lote: 001 VW Gol 1.0 2015 prata, flex, 4 portas Lance Inicial: R$ 15.000,00 Incremento Mínimo: R$ 200,00", lotes);
            Assert.Contains("Lote: 002 Fiat Uno Mille 2012 branco, 2 portas Lance Inicial: R$ 8.000,00 Incremento Mínimo: R$ 100,00", lotes);
            telefone.Enviar("menu");
            telefone.Tocar("Buscar");
            telefone.Enviar("menu");
            // Upper case still finds the lot because Leiloeiro.Buscar compares descriptions
            // ignoring case; it lists only lots of open auctions, and "onix" below matches none.
            telefone.Digitar("Buscar", "COROLLA");
            var achados = telefone.Tocar("(Buscar)");
            Assert.Contains("Lance Inicial: R$ 60.000,00", achados);
            Assert.DoesNotContain("R$ 45.000,00", achados);
            telefone.Digitar("Buscar", "onix");
            Assert.Contains("Nenhum lote encontrado.", telefone.Tocar("(Buscar)"));
        }

        [Fact]
        public void DetalheMostraFotosELancesEAtualizaACada5Segundos()
        {
            using var servico = new Servico();
            using var telefone = new Telefone(servico.Enderecos);
            var detalhe = AbrirLote(telefone, Veiculos, Seguradoras, "001");
            Assert.Contains("=== 22/12/2026 - 10:00  - Lote: 001 ===", detalhe);
            Assert.Contains("imagem https://imagens.leiloes.example/101-001-b.jpg", detalhe);
            Assert.Contains("R$ 15.000,00 dora", detalhe);
            // Another client bids straight to the service: the highest bid of R$ 15.000,00 plus
            // the lot's R$ 200,00 increment gives R$ 15.200,00, which the screen must show after
            // its next refresh.
            servico.Postar("clienteLance.asp", "LeilaoId", "101", "Lote", "001", "ClienteId", "1");
            Thread.Sleep(6500);
            Assert.Contains("R$ 15.200,00 ana", telefone.Saida());
            // With the address from Servico.ForaDoAr(), the next refreshes fail; 10.5 seconds
            // spans two 5-second periods, and the error text must reach the output.
            App.webservice = Servico.ForaDoAr()[0];
            Thread.Sleep(10500);
            Assert.Contains("Ocorreu um erro ao tentar carregar os lances.", telefone.Saida());
            Assert.DoesNotContain("carregar os lances", telefone.Enviar(""));
            // Set back before leaving, since App.webservice is static and the following steps use
            // it.
            App.webservice = servico.Enderecos[0];
            Assert.Contains("=== 22/12/2026 - 10:00 ===", telefone.Enviar("voltar"));
            // The request count must not change in the 6.5 seconds after leaving the page, so the
            // refresh stops with it.
            var pedidos = servico.Pedidos("listarLances.asp");
            Thread.Sleep(6500);
            Assert.Equal(pedidos, servico.Pedidos("listarLances.asp"));
        }

        [Fact]
        public void LancePedeLoginHabilitacaoESobeOIncremento()
        {
            using var servico = new Servico();
            using var telefone = new Telefone(servico.Enderecos);
            AbrirLote(telefone, Veiculos, Seguradoras, "001");
            Assert.Contains("=== Login ===", telefone.Tocar("(Lançar + R$ 200,00)"));
            telefone.Digitar("Apelido", "bruno");
            telefone.Digitar("Senha", "bruno123");
            telefone.Tocar("(Entrar)");
            telefone.Enviar("");
            telefone.Tocar("(Lançar + R$ 200,00)");
            // bruno is not yet enabled for this auction, so Leiloeiro.Recusa refuses before any
            // bid is saved.
            Assert.Contains("Você ainda não está habilitado para este leilão.", telefone.Enviar("s"));
            Assert.Contains("=== Habilite-se ===", telefone.Enviar(""));
            Assert.Contains("Habilitação efetivada com sucesso!", telefone.Tocar("(Aceito as condições do leilão)"));
            telefone.Enviar("");
            telefone.Tocar("(Lançar + R$ 200,00)");
            var lance = telefone.Enviar("s").Replace("\r", "");
            // The highest bid, R$ 15.000,00, plus the R$ 200,00 increment gives R$ 15.200,00.
            // Removing \r lets the \n in the expected text match on either line ending.
            Assert.Contains("R$ 15.200,00\n     Apelido: bruno", lance);
            Assert.Contains("Lance de R$ 15.200,00 efetuado com sucesso!", lance);
        }

        [Theory]
        [InlineData("botaoMateriais.jpg", "sucatas", "Seu cadastro não permite lances em lotes de sucata.")]
        [InlineData("botaoEncerrados.jpg", "frotas", "Leilão encerrado: este lote não aceita mais lances.")]
        public void LanceRecusado(string botao, string leilao, string status)
        {
            using var servico = new Servico();
            using var telefone = new Telefone(servico.Enderecos);
            telefone.Entrar("bruno", "bruno123");
            AbrirLote(telefone, botao, leilao, "001");
            telefone.Tocar("(Lançar");
            Assert.Contains(status, telefone.Enviar("s"));
            Assert.DoesNotContain("Apelido: bruno", telefone.Enviar(""));
        }

        [Fact]
        public void LanceAutomaticoGravaRespondeAteOLimiteERemove()
        {
            using var servico = new Servico();
            using var telefone = new Telefone(servico.Enderecos);
            telefone.Entrar("ana", "ana123");
            AbrirLote(telefone, Veiculos, Seguradoras, "002");
            telefone.Tocar("(Lance Automático)");
            telefone.Digitar("Valor máximo (0,00)", "8100,00");
            telefone.Tocar("(Gravar Lance)");
            Assert.Contains("o sistema lançará por você até R$ 8.100,00", telefone.Enviar("s"));
            telefone.Enviar("");
            telefone.Tocar("(Voltar)");
            var reaberta = telefone.Tocar("(Lance Automático)");
            // The saved limit comes back from LimiteGravado as "8.100,00", pt-BR with two decimals
            // and no currency sign.
            Assert.Contains("campo (Valor máximo (0,00)) 8.100,00", reaberta);
            Assert.Contains("(Remover)", reaberta);
            Assert.DoesNotContain("desativado", reaberta);
            // Client 4 bids directly. First call: with no bids, the bid is the R$ 8.000,00 start,
            // and ResponderAutomaticos then bids R$ 8.100,00 for ana, within her limit. Second
            // call: 8.100 plus 100 gives R$ 8.200,00, and the next automatic bid, 8.300, is over
            // her limit, so it stands.
            string Dora() => JsonConvert.DeserializeObject<Models.Lance>(
                servico.Postar("clienteLance.asp", "LeilaoId", "101", "Lote", "002", "ClienteId", "4")).ClienteLanceStatus;
            Assert.Contains("superado por um lance automático de R$ 8.100,00", Dora());
            Assert.Contains("Lance de R$ 8.200,00 efetuado com sucesso!", Dora());
            telefone.Tocar("(Remover)");
            var removido = telefone.Enviar("s").Replace("\r", "");
            Assert.Contains("campo (Valor máximo (0,00)) \n", removido);
            Assert.Contains("Lance automático removido com sucesso.", removido);
        }

        [Fact]
        public void HabilitacaoRecusadaAoClienteNaoAprovado()
        {
            using var servico = new Servico();
            using var telefone = new Telefone(servico.Enderecos);
            telefone.Entrar("carla", "carla123");
            AbrirLote(telefone, Veiculos, Seguradoras, "001");
            telefone.Tocar("(Lançar");
            telefone.Enviar("s");
            telefone.Enviar("");
            Assert.Contains("Habilitação não efetivada.", telefone.Tocar("(Aceito as condições do leilão)"));
            // carla is expected to be unapproved, so Habilitar returns an empty Habilitacao and
            // the logged-in client's list stays empty.
            Assert.Empty(App.clienteLogado.Habilitacoes);
        }

        [Fact]
        public void PregaoAbreASalaComOTokenDoCliente()
        {
            using var servico = new Servico();
            using var telefone = new Telefone(servico.Enderecos);
            telefone.Entrar("ana", "ana123");
            telefone.Tocar("(Leilões)");
            telefone.Tocar(Veiculos);
            telefone.Tocar(Seguradoras);
            // Token as Pregao splits it on '&': auction 101, client 1, enabling 1, nickname ana,
            // then an extra part it does not check. The client must have that nickname and that
            // enabling for that auction.
            var sala = servico.Raiz + "/clientes/redirecionaleilao/token/101&1&1&ana&isapp=1";
            Assert.Contains("web " + sala, telefone.Tocar("(Pregão)"));
            using var navegador = new HttpClient();
            var resposta = navegador.GetAsync(sala).Result;
            Assert.Equal(HttpStatusCode.OK, resposta.StatusCode);
            Assert.Contains("Cliente: ana", resposta.Content.ReadAsStringAsync().Result);
            // Replacing "&1&ana" with "&2&ana" changes the enabling id to 2, which does not match
            // ana's, so the room answers 403.
            Assert.Equal(HttpStatusCode.Forbidden, navegador.GetAsync(sala.Replace("&1&ana", "&2&ana")).Result.StatusCode);
        }
    }
}
