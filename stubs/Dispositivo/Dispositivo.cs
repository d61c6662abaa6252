/*
 * Stand-in for the phone and its Xamarin.Forms renderer, neither of which exists on this machine.
 * It is the device's one main thread (a SynchronizationContext that its loop pumps), the platform
 * services that Xamarin.Forms asks for, and a screen shown as text whose taps are typed as lines:
 *   N         taps element N (button, tappable label or image, list row)
 *   N text    types text into entry N
 *   menu      opens or closes the menu
 *   voltar    presses the back button (unhandled on the first page, it closes the app, as on Android)
 * An open alert takes the next line: "s" for its accept button, anything else for the cancel one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelriTor.Dispositivo
{
    public class Dispositivo : SynchronizationContext, IPlatformServices, ISystemResourcesProvider, IAndroidMethods
    {
        class Temporizador
        {
            public DateTime Quando;
            public TimeSpan Intervalo;
            public Func<bool> Acao;
        }

        class Relogio : Ticker
        {
            bool ligado;
            protected override void EnableTimer()
            {
                ligado = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(16), () => { if (ligado) SendSignals(); return ligado; });
            }
            protected override void DisableTimer() => ligado = false;
        }

        // The app's private storage (Xamarin.Forms keeps its image cache there): a folder under temp.
        class Armazenamento : IIsolatedStorageFile
        {
            readonly string raiz = Path.Combine(Path.GetTempPath(), "velritor-dispositivo");
            string Caminho(string caminho) => Path.Combine(raiz, caminho);
            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Caminho(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Caminho(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Caminho(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Caminho(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Caminho(path), mode, access, share));
        }

        readonly object trava = new object();
        readonly Queue<Action> fila = new Queue<Action>();
        readonly List<Temporizador> temporizadores = new List<Temporizador>();
        readonly Queue<AlertArguments> alertas = new Queue<AlertArguments>();
        readonly SemaphoreSlim sinal = new SemaphoreSlim(0);
        readonly SemaphoreSlim pedirLinha = new SemaphoreSlim(0);
        Thread principal;
        Application app;
        int operacoes;
        bool encerrado, linhaPedida, linhaChegou, alertaMostrado, sujo = true;
        string linha, telaMostrada;
        List<Action<string>> acoes = new List<Action<string>>();

        public void Rodar(Func<Application> criarApp, TextReader entrada)
        {
            principal = Thread.CurrentThread;
            SetSynchronizationContext(this);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (pagina, alerta) => alertas.Enqueue(alerta));
            new Thread(() => Ler(entrada)) { IsBackground = true }.Start();
            try
            {
                app = criarApp();
                HabilitarVisivel();
                while (!encerrado)
                {
                    if (ExecutarPendente())
                        continue;
                    if (operacoes <= alertas.Count)
                    {
                        Mostrar();
                        bool chegou;
                        string recebida;
                        lock (trava)
                        {
                            chegou = linhaChegou;
                            recebida = linha;
                            linhaChegou = false;
                        }
                        if (chegou)
                        {
                            linhaPedida = false;
                            if (recebida == null)
                                break;
                            Responder(recebida.Trim());
                            HabilitarVisivel();
                            sujo = true;
                            continue;
                        }
                        if (!linhaPedida)
                        {
                            linhaPedida = true;
                            pedirLinha.Release();
                        }
                    }
                    sinal.Wait(Espera());
                }
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                SetSynchronizationContext(null);
            }
        }

        void Ler(TextReader entrada)
        {
            string lida;
            do
            {
                pedirLinha.Wait();
                lida = entrada.ReadLine();
                lock (trava)
                {
                    linha = lida;
                    linhaChegou = true;
                }
                sinal.Release();
            } while (lida != null);
        }

        bool ExecutarPendente()
        {
            Action acao = null;
            lock (trava)
            {
                if (fila.Count > 0)
                {
                    acao = fila.Dequeue();
                }
                else
                {
                    var vencido = temporizadores.FirstOrDefault(t => t.Quando <= DateTime.UtcNow);
                    if (vencido != null)
                    {
                        temporizadores.Remove(vencido);
                        acao = () =>
                        {
                            if (vencido.Acao())
                                Agendar(vencido);
                        };
                    }
                }
            }
            if (acao == null)
                return false;
            acao();
            HabilitarVisivel();
            sujo = true;
            return true;
        }

        int Espera()
        {
            lock (trava)
            {
                if (temporizadores.Count == 0)
                    return 1000;
                var falta = temporizadores.Min(t => t.Quando) - DateTime.UtcNow;
                return (int)Math.Clamp(falta.TotalMilliseconds, 0, 1000);
            }
        }

        void Agendar(Temporizador temporizador)
        {
            temporizador.Quando = DateTime.UtcNow + temporizador.Intervalo;
            lock (trava)
                temporizadores.Add(temporizador);
            sinal.Release();
        }

        void Enfileirar(Action acao)
        {
            lock (trava)
                fila.Enqueue(acao);
            sinal.Release();
        }

        void Encerrar()
        {
            encerrado = true;
            sinal.Release();
        }

        // What a renderer does for the page it shows: alerts reach the device only from then on.
        void HabilitarVisivel()
        {
            var pagina = Visivel();
            if (pagina != null)
                pagina.IsPlatformEnabled = true;
        }

        Page Visivel()
        {
            if (app?.MainPage == null)
                return null;
            var modal = app.MainPage.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
                return Atual(modal);
            if (app.MainPage is MasterDetailPage md)
                return md.IsPresented ? md.Master : Atual(md.Detail);
            return Atual(app.MainPage);
        }

        static Page Atual(Page pagina) => pagina is NavigationPage nav ? nav.CurrentPage : pagina;

        // ---- the screen ----

        void Mostrar()
        {
            if (sujo)
            {
                sujo = false;
                var novasAcoes = new List<Action<string>>();
                var tela = new StringBuilder();
                var pagina = Visivel();
                tela.AppendLine().AppendLine("=== " + pagina?.Title + " ===");
                if (pagina != null)
                    Desenhar(pagina, tela, novasAcoes);
                acoes = novasAcoes;
                if (tela.ToString() != telaMostrada)
                {
                    telaMostrada = tela.ToString();
                    Console.Write(telaMostrada);
                }
            }
            if (alertas.Count > 0 && !alertaMostrado)
            {
                alertaMostrado = true;
                var alerta = alertas.Peek();
                var caixa = new StringBuilder("*** " + alerta.Title + Environment.NewLine);
                Linha(caixa, "     ", alerta.Message);
                Linha(caixa, "     ", (alerta.Accept != null ? "[s] " + alerta.Accept + "   " : "") + "[enter] " + alerta.Cancel);
                Console.Write(caixa);
            }
        }

        static void Linha(StringBuilder tela, string marca, string texto)
        {
            var linhas = (texto ?? "").Replace("\r", "").TrimEnd('\n').Split('\n');
            tela.AppendLine(marca + linhas[0]);
            foreach (var resto in linhas.Skip(1))
                tela.AppendLine("     " + resto);
        }

        void Desenhar(Element elemento, StringBuilder tela, List<Action<string>> novasAcoes)
        {
            if (elemento is VisualElement visual && !visual.IsVisible)
                return;
            string Numero(Action<string> acao)
            {
                novasAcoes.Add(acao);
                return ("[" + novasAcoes.Count + "]").PadRight(5);
            }
            var view = elemento as View;
            var toque = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            string marcaToque = toque != null ? Numero(_ => toque.SendTapped(view)) : "     ";
            switch (elemento)
            {
                case Label rotulo:
                    if (!string.IsNullOrEmpty(rotulo.Text) || toque != null)
                        Linha(tela, marcaToque, rotulo.Text);
                    break;
                case Entry entrada:
                    var texto = entrada.IsPassword ? new string('*', entrada.Text?.Length ?? 0) : entrada.Text;
                    Linha(tela, Numero(t => entrada.Text = t ?? entrada.Text), Campo(entrada.Placeholder, texto));
                    break;
                case Editor editor:
                    Linha(tela, Numero(t => editor.Text = t ?? editor.Text), Campo(editor.Placeholder, editor.Text));
                    break;
                case Button botao:
                    Linha(tela, botao.IsEnabled ? Numero(_ => botao.SendClicked()) : "     ", "(" + botao.Text + ")" + (botao.IsEnabled ? "" : " desativado"));
                    break;
                case Image imagem:
                    var fonte = imagem.Source is FileImageSource arquivo ? arquivo.File : (imagem.Source as UriImageSource)?.Uri?.ToString();
                    if (fonte != null || toque != null)
                        Linha(tela, marcaToque, "imagem " + fonte);
                    break;
                case WebView web:
                    var html = (web.Source as HtmlWebViewSource)?.Html ?? "";
                    Linha(tela, marcaToque, "web " + ((web.Source as UrlWebViewSource)?.Url ?? (html.Length > 60 ? html.Substring(0, 60) + "..." : html)));
                    break;
                case CarouselView carrossel:
                    foreach (var item in carrossel.ItemsSource ?? new object[0])
                    {
                        var conteudo = (Element)carrossel.ItemTemplate.CreateContent();
                        conteudo.BindingContext = item;
                        Desenhar(conteudo, tela, novasAcoes);
                    }
                    break;
                case ListView lista:
                    int indice = 0;
                    foreach (var item in lista.ItemsSource ?? new object[0])
                    {
                        var celula = (Cell)lista.ItemTemplate.CreateContent();
                        celula.BindingContext = item;
                        int linhaDaLista = indice++;
                        Linha(tela, Numero(_ => lista.NotifyRowTapped(linhaDaLista, celula)), string.Join(" ", Rotulos(celula)));
                    }
                    break;
                default:
                    foreach (var filho in elemento.LogicalChildren)
                        Desenhar(filho, tela, novasAcoes);
                    break;
            }
        }

        static string Campo(string placeholder, string texto) => "campo " + (string.IsNullOrEmpty(placeholder) ? "" : "(" + placeholder + ") ") + texto;

        static IEnumerable<string> Rotulos(Element elemento)
        {
            if (elemento is TextCell celula)
                return new[] { celula.Text };
            if (elemento is ViewCell viewCell)
                return Rotulos(viewCell.View);
            if (elemento is Label rotulo)
                return string.IsNullOrEmpty(rotulo.Text) ? new string[0] : new[] { rotulo.Text.Trim() };
            return elemento == null ? new string[0] : elemento.LogicalChildren.SelectMany(Rotulos);
        }

        // ---- input ----

        void Responder(string recebida)
        {
            if (alertas.Count > 0)
            {
                var alerta = alertas.Dequeue();
                alertaMostrado = false;
                alerta.SetResult(recebida == "s" && alerta.Accept != null);
                return;
            }
            var md = app.MainPage as MasterDetailPage;
            if (recebida == "menu" && md != null && app.MainPage.Navigation.ModalStack.Count == 0)
            {
                md.IsPresented = !md.IsPresented;
                return;
            }
            if (recebida == "voltar")
            {
                Voltar(md);
                return;
            }
            var partes = recebida.Split(new[] { ' ' }, 2);
            if (int.TryParse(partes[0], out int numero) && numero >= 1 && numero <= acoes.Count)
            {
                acoes[numero - 1](partes.Length > 1 ? partes[1] : null);
                return;
            }
            Console.WriteLine("? Digite o número de um elemento, \"N texto\", menu ou voltar.");
        }

        void Voltar(MasterDetailPage md)
        {
            var pagina = Visivel();
            if (pagina.SendBackButtonPressed())
                return;
            var modal = app.MainPage.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
                modal.Navigation.PopModalAsync();
            else if (md != null && md.IsPresented)
                md.IsPresented = false;
            else if (pagina.Parent is NavigationPage nav && nav.StackDepth > 1)
                nav.PopAsync();
            else
                Encerrar();
        }

        // ---- SynchronizationContext: the device's main thread ----

        public override void Post(SendOrPostCallback callback, object state) => Enfileirar(() => callback(state));

        /// <summary>
        /// SynchronizationContext itself does nothing on these calls; here they count the async
        /// void methods still running, and the loop in Rodar asks for a typed line only when that
        /// count is no more than the number of open alerts, so input waits while a page's request
        /// is in flight.
        /// </summary>
        public override void OperationStarted() => Interlocked.Increment(ref operacoes);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operacoes);
            sinal.Release();
        }

        /// <summary>
        /// Returns this same instance, where SynchronizationContext returns a new base context, so
        /// copies keep posting to the loop in Rodar.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        // ---- IPlatformServices ----

        public bool IsInvokeRequired => Thread.CurrentThread != principal;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light, unlike Xamarin.Forms on Android, which reports the system's light or dark
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Enfileirar(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => Agendar(new Temporizador { Intervalo = interval, Acao = callback });

        public Ticker CreateTicker() => new Relogio();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: case NamedSize.Title: return 22;
                case NamedSize.Header: return 24;
                case NamedSize.Subtitle: return 18;
                default: return 14;
            }
        }

        /// <summary>
        /// Gives Color.Default for every name, unlike the Android platform services, which map the
        /// known platform color names to real colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var cliente = new HttpClient();
            return new MemoryStream(await cliente.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new Armazenamento();

        /// <summary>
        /// Only writes the address to the console; on a phone Xamarin.Forms hands it to the system
        /// to open in a browser or another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[navegador] abrindo " + uri);

        /// <summary>
        /// Always reports a zero size, where the Android renderers measure the native view, so
        /// layouts here get no measured size from their controls.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        public void QuitApplication() => Encerrar();

        // ---- ISystemResourcesProvider and the app's IAndroidMethods ----

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        public void CloseApp() => Encerrar();
    }
}
