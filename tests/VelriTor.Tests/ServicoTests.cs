/*
 * Drives the phone app through auction browsing, login, password recovery and the contact form,
 * and checks the screen text each step returns. Each test creates its own Servico and Telefone,
 * except the down-service test, which uses only ForaDoAr addresses. Steps touch numbered items by
 * their label, type into named fields or send raw lines, where an empty line closes a message and
 * returns to the previous page. The using declarations dispose the phone before the service, so
 * the app thread finishes while the service still answers. The expected texts and counts depend on
 * the data the service returns.
 */
using Xamarin.Forms;
using Xunit;

namespace VelriTor.Tests
{
    // Auctions, login, password recovery and contact, through the app against the web service stand-in.
    public class ServicoTests
    {
        [Fact]
        public void LeiloesPorTipoEVoltarAoFiltro()
        {
            using var servico = new Servico();
            using var telefone = new Telefone(servico.Enderecos);
            telefone.Tocar("(Leilões)");
            var veiculos = telefone.Tocar("botaoVeiculos.jpg");
            Assert.Contains("=== Veículos ===", veiculos);
            Assert.Contains("Leilão de veículos de seguradoras", veiculos);
            Assert.Contains("Leilão de veículos de financeiras", veiculos);
            Assert.DoesNotContain("frotas", veiculos);
            Assert.Contains("=== Leilões ===", telefone.Enviar("voltar"));
            // After going back, the detail navigation stack holds exactly two pages, so going back
            // removed the vehicles page rather than adding a new auctions page.
            Assert.Equal(2, ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).StackDepth);
            var encerrados = telefone.Tocar("botaoEncerrados.jpg");
            Assert.Contains("Leilão de veículos de frotas", encerrados);
            Assert.Contains("Encerrado", encerrados);
        }

        [Fact]
        public void TipoSemLeilaoAvisaEVolta()
        {
            using var servico = new Servico();
            using var telefone = new Telefone(servico.Enderecos);
            telefone.Tocar("(Leilões)");
            Assert.Contains("Nenhum leilão encontrado.", telefone.Tocar("botaoImoveis.jpg"));
            // An empty line closes the "none found" message and lands back on the auctions filter.
            Assert.Contains("=== Leilões ===", telefone.Enviar(""));
        }

        [Fact]
        public void ServicoForaDoArAvisaEVolta()
        {
            // No service runs here, so the vehicle page load fails and shows the error message
            // instead.
            using var telefone = new Telefone(Servico.ForaDoAr());
            telefone.Tocar("(Leilões)");
            Assert.Contains("Ocorreu um erro ao carregar a página.", telefone.Tocar("botaoVeiculos.jpg"));
            Assert.Contains("=== Leilões ===", telefone.Enviar(""));
        }

        [Fact]
        public void LoginCumprimentaFechaEGuardaOCliente()
        {
            using var servico = new Servico();
            using var telefone = new Telefone(servico.Enderecos);
            telefone.Enviar("menu");
            telefone.Tocar("Login");
            telefone.Digitar("Apelido", "ana");
            telefone.Tocar("(Entrar)");
            // Entering with only the nickname filled sends no request to clienteLogin.asp.
            Assert.Equal(0, servico.Pedidos("clienteLogin.asp"));
            telefone.Digitar("Senha", "errada");
            Assert.Contains("Cliente não encontrado.", telefone.Tocar("(Entrar)"));
            // Closes the "not found" message and returns to the login page with the nickname still
            // typed.
            telefone.Enviar("");
            telefone.Digitar("Senha", "ana123");
            var saudacao = telefone.Tocar("(Entrar)");
            Assert.Contains("Login efetuado com sucesso!", saudacao);
            Assert.Contains("Olá ana", saudacao);
            Assert.Contains("=== Menu ===", telefone.Enviar(""));
            // App.clienteLogado is static and reset by the Telefone constructor, so these values
            // come only from this login.
            Assert.Equal(1, App.clienteLogado.ClienteId);
            Assert.Equal(2, App.clienteLogado.Habilitacoes.Count);
        }

        [Fact]
        public void RecuperarSenhaMostraARespostaDoServico()
        {
            using var servico = new Servico();
            using var telefone = new Telefone(servico.Enderecos);
            telefone.Enviar("menu");
            telefone.Tocar("Login");
            telefone.Tocar("(Esqueci minha senha)");
            telefone.Digitar("Email", "bruno@exemplo.com.br");
            var enviada = telefone.Tocar("(Reenviar Senha)");
            Assert.Contains("[e-mail] para bruno@exemplo.com.br: Sua senha de acesso é bruno123", enviada);
            Assert.Contains("Sua senha foi enviada para o e-mail bruno@exemplo.com.br.", enviada);
            Assert.Contains("=== Login ===", telefone.Enviar(""));
            // The recovery page is opened again from Login, so its email field starts from this
            // second entry.
            telefone.Tocar("(Esqueci minha senha)");
            telefone.Digitar("Email", "ninguem@exemplo.com.br");
            Assert.Contains("O e-mail ninguem@exemplo.com.br não está cadastrado.", telefone.Tocar("(Reenviar Senha)"));
        }

        [Fact]
        public void ContatoEnviaELimpaOuPedeOsTresCampos()
        {
            using var servico = new Servico();
            using var telefone = new Telefone(servico.Enderecos);
            telefone.Enviar("menu");
            telefone.Tocar("Contato");
            telefone.Enviar("menu");
            // Lines of the form "number text" fill a field directly; here 4, 5 and 6 are taken as
            // the name, email and message fields.
            telefone.Enviar("4 Ana");
            telefone.Enviar("5 ana@exemplo.com.br");
            telefone.Enviar("6 Quero visitar o pátio.");
            var enviado = telefone.Tocar("(Enviar Contato)");
            Assert.Contains("[e-mail] contato de Ana <ana@exemplo.com.br>: Quero visitar o pátio.", enviado);
            Assert.Contains("Obrigado pelo contato, Ana! Responderemos em breve.", enviado);
            var limpo = telefone.Enviar("");
            // Carriage returns are removed so the check matches on any line ending; an empty field
            // shows as "[4]  campo".
            Assert.Contains("[4]  campo \n", limpo.Replace("\r", ""));
            Assert.DoesNotContain("Quero visitar", limpo);
            // Only the name is filled, so sending must ask for all three fields.
            telefone.Enviar("4 Ana");
            Assert.Contains("Por favor, preencha o nome, o e-mail e a mensagem.", telefone.Tocar("(Enviar Contato)"));
        }
    }
}
