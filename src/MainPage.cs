/*
 * Builds the home screen: a full-width background image over a single Leilões button, inside a
 * ScrollView so the content can scroll when it is taller than the screen.
 */
using Xamarin.Forms;

namespace VelriTor
{
    public class MainPage : ContentPage
    {
        StackLayout stackPrincipal;

        public MainPage()
        {
            Title = "Home";

            stackPrincipal = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            Image imgBg = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "bgAppPages.jpg",
                Margin = new Thickness(0, 0, 0, 10)
            };

            Button btnLeiloes = new Button
            {
                Text = "Leilões",
                BackgroundColor = App.corFundoBotaoPadrao,
                TextColor = App.corTextoBotaoPadrao,
                Margin = new Thickness(20, 0, 20, 0)
            };
            btnLeiloes.Clicked += (e, x) =>
            {
                // Each tap pushes a new FiltroPage without awaiting it; PushAsync needs this page
                // to be hosted in a NavigationPage.
                Navigation.PushAsync(new FiltroPage(), true);
            };

            stackPrincipal.Children.Add(imgBg);
            stackPrincipal.Children.Add(btnLeiloes);

            var scrView = new ScrollView()
            {
                Content = stackPrincipal
            };

            Content = scrView;
        }
    }
}
