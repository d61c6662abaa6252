/*
 * Drives the app's navigation through a Telefone created with no service addresses: the start
 * screen, the eight-entry menu, pages shown in the master-detail's Detail, the login opened as a
 * modal, the exit prompt and the back button. The tests mostly read the screen text that Enviar
 * and Tocar return, sending "menu" before an entry is tapped. A few also inspect
 * Application.Current.MainPage, so they rely on the app started by that Telefone being the current
 * one.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace VelriTor.Tests
{
    public class AparelhoTests
    {
        /// <summary>
        /// Menu entries in the order the menu must list them: entry i is expected as "[i+1]", two
        /// spaces and its name, so the last must read "[8]  Sair".
        /// </summary>
        static readonly string[] opcoes = { "Home", "Login", "Leilões", "Buscar", "Cadastro", "Contato", "Endereços", "Sair" };

        [Fact]
        public void InicioMostraAHomeEOMenuComOitoOpcoes()
        {
            using var telefone = new Telefone();
            Assert.Contains("=== Home ===", telefone.Tela);
            Assert.Contains("(Leilões)", telefone.Tela);
            var menu = telefone.Enviar("menu");
            Assert.Contains("=== Menu ===", menu);
            for (int i = 0; i < opcoes.Length; i++)
                Assert.Contains("[" + (i + 1) + "]  " + opcoes[i], menu);
        }

        [Theory]
        [InlineData("Home", "Home")]
        [InlineData("Leilões", "Leilões")]
        [InlineData("Buscar", "Buscar")]
        [InlineData("Contato", "Contato")]
        [InlineData("Endereços", "Endereços")]
        public void MenuAbreCadaPaginaNoDetail(string opcao, string titulo)
        {
            using var telefone = new Telefone();
            telefone.Enviar("menu");
            telefone.Tocar(opcao);
            // The page is checked in the screen that the next "menu" returns, as in the Cadastro
            // and Endereços tests, not in what the tap returns.
            Assert.Contains("=== " + titulo + " ===", telefone.Enviar("menu"));
        }

        [Fact]
        public void MenuAbreOLoginComoModal()
        {
            using var telefone = new Telefone();
            telefone.Enviar("menu");
            Assert.Contains("=== Login ===", telefone.Tocar("Login"));
            // Single fails on an empty stack or on more than one page, so the login must be pushed
            // as a modal exactly once.
            Assert.IsType<ClienteLoginPage>(Application.Current.MainPage.Navigation.ModalStack.Single());
            telefone.Tocar("(Voltar)");
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public void SairPerguntaEFechaOAppSoComSim()
        {
            using var telefone = new Telefone();
            telefone.Enviar("menu");
            Assert.Contains("Deseja encerrar o APP?", telefone.Tocar("Sair"));
            telefone.Enviar("n");
            Assert.False(telefone.Encerrado);
            // No "menu" is sent before this second tap; only the "s" answer after it must set
            // Encerrado.
            telefone.Tocar("Sair");
            telefone.Enviar("s");
            Assert.True(telefone.Encerrado);
        }

        [Fact]
        public void CadastroMostraOAvisoDeCadastro()
        {
            using var telefone = new Telefone();
            telefone.Enviar("menu");
            telefone.Tocar("Cadastro");
            var tela = telefone.Enviar("menu");
            Assert.Contains("Cadastre-se em nosso site!", tela);
            Assert.Contains("Pessoa Juridica: CNPJ", tela);
        }

        [Fact]
        public void EnderecosListaQuatroEAbreOMapaDoEscolhido()
        {
            using var telefone = new Telefone();
            telefone.Enviar("menu");
            telefone.Tocar("Endereços");
            var lista = telefone.Enviar("menu");
            Assert.Contains("[4]  Pátio Santa Bárbara (19) 5555-0401", lista);
            var mapa = telefone.Tocar("Pátio Utinga");
            Assert.Contains("=== Pátio Utinga ===", mapa);
            Assert.Contains("web https://www.google.com.br/maps/place/Av.+Exemplo,+300+-+Centro,+Santo+Andr%C3%A9+-+SP/@-23.6100000,-46.5400000,17z", mapa);
            // Going back from the map and tapping the same place must open it again, so the list
            // still takes a repeated choice.
            telefone.Enviar("voltar");
            Assert.Contains("=== Pátio Utinga ===", telefone.Tocar("Pátio Utinga"));
        }

        [Fact]
        public void ContatoDiscaOTelefoneTocado()
        {
            using var telefone = new Telefone();
            telefone.Enviar("menu");
            telefone.Tocar("Contato");
            telefone.Enviar("menu");
            // The shown number is dialed as +55 and its digits: "(11) 5555-0105" becomes
            // "+551155550105". The "[telefone] discando" line is what the PhoneDialer stub writes
            // when no name is given.
            Assert.Contains("[telefone] discando +551155550105", telefone.Tocar("(11) 5555-0105"));
            Assert.Contains("[telefone] discando +551155550100", telefone.Tocar("(11) 5555-0100"));
        }

        [Theory]
        [InlineData("Leilões")]
        [InlineData("Cadastro")]
        [InlineData("Contato")]
        [InlineData("Endereços")]
        public void VoltarNasPaginasDoMenuTrazAHomeESaiDela(string opcao)
        {
            using var telefone = new Telefone();
            telefone.Enviar("menu");
            telefone.Tocar(opcao);
            telefone.Enviar("menu");
            // The first "voltar" from a menu page returns to Home; the checks below require Home
            // to be the Detail's only page.
            Assert.Contains("=== Home ===", telefone.Enviar("voltar"));
            var detail = (NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail;
            Assert.Equal(1, detail.StackDepth);
            Assert.IsType<MainPage>(detail.CurrentPage);
            // A second "voltar", now on Home, closes the app.
            telefone.Enviar("voltar");
            Assert.True(telefone.Encerrado);
        }
    }
}
