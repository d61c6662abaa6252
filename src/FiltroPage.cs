/*
 * Shows a header image and five stacked images that act as buttons: four open LeiloesPage with a
 * Filtros value cast to int, and the last one pops back. Each image gets a TapGestureRecognizer
 * whose Command runs the navigation, and PushAsync and PopAsync need the page to sit inside a
 * NavigationPage. The hardware back button does not pop; it replaces the shell's detail with a new
 * MainPage, so it and the Voltar image lead to different stacks.
 */
using Xamarin.Forms;

namespace VelriTor
{
    public class FiltroPage : ContentPage
    {
        StackLayout stackPrincipal;

        /// <summary>
        /// This is the same handler as on the other menu pages: returning true suppresses the
        /// default pop after the detail swap.
        /// </summary>
        protected override bool OnBackButtonPressed ()
        {
            ((MasterDetailPage)Application.Current.MainPage).Detail = new NavigationPage(new MainPage());
            return true;
        }

        public FiltroPage()
        {
            Title = "Leilões";

            stackPrincipal = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            // Every image gets a -5 bottom margin so the stacked pictures overlap slightly and
            // show no gap between them.
            Image imgBg = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "bgAppLeiloes.jpg",
                Margin = new Thickness(0, 0, 0, -5)
            };

            Image imgBotaoLeilaoVeiculos = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "botaoVeiculos.jpg",
                Margin = new Thickness(0, 0, 0, -5)
            };
            imgBotaoLeilaoVeiculos.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(() =>
                {
                    // The cast passes the enum's underlying number, so LeiloesPage must read the
                    // same values that Filtros defines. The push is not awaited, and true makes it
                    // animated.
                    Navigation.PushAsync(new LeiloesPage((int)Filtros.Veiculos), true);
                })
            });

            Image imgBotaoLeilaoImoveis = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "botaoImoveis.jpg",
                Margin = new Thickness(0, 0, 0, -5)
            };
            imgBotaoLeilaoImoveis.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new LeiloesPage((int)Filtros.Imoveis), true);
                })
            });

            Image imgBotaoLeilaoMateriais = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "botaoMateriais.jpg",
                Margin = new Thickness(0, 0, 0, -5)
            };
            imgBotaoLeilaoMateriais.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new LeiloesPage((int)Filtros.Materiais), true);
                })
            });

            Image imgBotaoLeilaoEncerrados = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "botaoEncerrados.jpg",
                Margin = new Thickness(0, 0, 0, -5)
            };
            imgBotaoLeilaoEncerrados.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new LeiloesPage((int)Filtros.Encerrados), true);
                })
            });

            Image imgBotaoVoltar = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "botaoVoltar.jpg",
                Margin = new Thickness(0, 0, 0, -5)
            };
            imgBotaoVoltar.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(() =>
                {
                    // Pops this page off the navigation stack with animation, returning to
                    // whatever page pushed it.
                    Navigation.PopAsync(true);
                })
            });

            // The order of these adds is the on-screen order from top to bottom.
            stackPrincipal.Children.Add(imgBg);
            stackPrincipal.Children.Add(imgBotaoLeilaoVeiculos);
            stackPrincipal.Children.Add(imgBotaoLeilaoImoveis);
            stackPrincipal.Children.Add(imgBotaoLeilaoMateriais);
            stackPrincipal.Children.Add(imgBotaoLeilaoEncerrados);
            stackPrincipal.Children.Add(imgBotaoVoltar);

            var scrView = new ScrollView()
            {
                Content = stackPrincipal
            };

            Content = scrView;
        }


    }
}
