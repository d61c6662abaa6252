/*
 * Starts the app on the home page after loading App.xaml, and holds static settings shared across
 * the whole process: service addresses, contact e-mail, logged-in client and default colours.
 */
using Xamarin.Forms;

namespace VelriTor
{
    public partial class App : Application
    {
        public static string webservice = "https://www.auctions-online.example/homesite/webservice/mobile/";
        public static string uriPregao = "https://auction.auctions-online.example";
        public static string emailContato = "contact@auctions-online.example";
        /// <summary>
        /// Created empty at startup so it is not null before anyone logs in.
        /// </summary>
        public static Models.Cliente clienteLogado = new Models.Cliente();
        public static Color corFundoBotaoPadrao = Color.FromHex("#4696E5");
        public static Color corTextoBotaoPadrao = Color.White;
        public static Color corCinzaPadrao = Color.FromHex("#EAEAEA");

        public App()
        {
            // Loads App.xaml first, so any application resources exist before HomePage is built.
            InitializeComponent();

            MainPage = new HomePage();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
