/*
 * Shows one Endereco on a page titled with its place name, with a Voltar button above a WebView
 * that loads its map URL; the button pops the modal stack, which matches how EnderecosPage opens
 * it with PushModalAsync.
 */
using Xamarin.Forms;
using VelriTor.Models;

namespace VelriTor
{
    public class EnderecoDetailPage : ContentPage
    {
        StackLayout stackPrincipal;
        public EnderecoDetailPage()
        {
            Title = "Detalhes";

            stackPrincipal = new StackLayout
            {
                Spacing = 0
            };

            Content = stackPrincipal;
        }

        /// <summary>
        /// A null endereco throws at the Title line. FillAndExpand lets the WebView take all the
        /// height left under the button.
        /// </summary>
        public EnderecoDetailPage(Endereco endereco)
        {
            Title = endereco.NomeLocal;
            stackPrincipal = new StackLayout
            {
                Spacing = 0
            };

            WebView webViewMapa = new WebView
            {
                Source = endereco.MapaUrl,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            Button btnVoltar = new Button()
            {
                BackgroundColor = Color.White,
                TextColor = Color.Gray,
                Text = "Voltar"
            };

            btnVoltar.Clicked += (e, x) =>
            {
                Navigation.PopModalAsync(true);
            };

            stackPrincipal.Children.Add(btnVoltar);
            stackPrincipal.Children.Add(webViewMapa);

            Content = stackPrincipal;
        }
    }
}
