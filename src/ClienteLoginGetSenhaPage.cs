/*
 * Builds a modal screen that posts an e-mail address to the web service's password-recovery script
 * and shows the server's reply text. The layout mirrors the login screen: a background image, then
 * a padded stack with the field and buttons, inside a ScrollView. The Reenviar Senha handler
 * disables the shared btnReenviar field and calls RecuperarSenha without awaiting it, and that method
 * re-enables the button when it is done. A successful status displays the raw response body as the
 * alert message and closes the modal; an exception shows a fixed error message and also closes it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;

namespace VelriTor
{
    public class ClienteLoginGetSenhaPage : ContentPage
    {
        /// <summary>
        /// The resend button; it is a field so RecuperarSenha can
        /// re-enable it.
        /// </summary>
        Button btnReenviar;
        public ClienteLoginGetSenhaPage()
        {
            this.Title = "Recuperar Senha";
            StackLayout stackPrincipal = new StackLayout();
            StackLayout stackPage = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 20)
            };

            Image imgBg = new Image();
            imgBg.Aspect = Aspect.AspectFill;
            imgBg.HorizontalOptions = LayoutOptions.FillAndExpand;
            imgBg.Margin = new Thickness(0, 0, 0, 0);
            imgBg.Source = "bgAppPages.jpg";

            stackPrincipal.Children.Add(imgBg);

            Label lbText = new Label { Text = "Recuperar Senha", FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) };

            Entry txEmail = new Entry
            {
                Placeholder = "Email",
                PlaceholderColor = Color.Gray
            };

            btnReenviar = new Button
            {
                Text = "Reenviar Senha",
                BackgroundColor = App.corFundoBotaoPadrao,
                TextColor = App.corTextoBotaoPadrao
            };


            btnReenviar.Clicked += (e, x) =>
            {
                string email = txEmail.Text;
                // A null or empty address does nothing and shows no message; the text's format is
                // not checked.
                if (!string.IsNullOrEmpty(email))
                {
                    // Stays disabled until the request ends, so further taps cannot resend it in
                    // the meantime.
                    btnReenviar.IsEnabled = false;
                    RecuperarSenha(email);
                }
            };
            

            Button btnVoltar = new Button
            {
                Text = "Voltar",
                BackgroundColor = App.corFundoBotaoPadrao,
                TextColor = App.corTextoBotaoPadrao
            };


            btnVoltar.Clicked += (e, x) => {
                Navigation.PopModalAsync();
            };

            stackPage.Children.Add(lbText);
            stackPage.Children.Add(txEmail);
            stackPage.Children.Add(btnReenviar);
            stackPage.Children.Add(btnVoltar);

            stackPrincipal.Children.Add(stackPage);

            ScrollView scroll = new ScrollView();
            scroll.Content = stackPrincipal;

            this.Content = scroll;
        }

        private async void RecuperarSenha(string email)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(App.webservice);

                    // The address goes out as a single form field, emailCliente.
                    var input = new FormUrlEncodedContent(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("emailCliente", email) });
                    var response = await client.PostAsync("shared/recuperarSenha.asp", input);
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        // The response body is shown verbatim as the alert text; the app neither
                        // parses nor checks it.
                        await DisplayAlert("Atenção", content, "OK");
                        await Navigation.PopModalAsync(true);
                    }

                    // Also reached after a non-success status, in which case no alert is shown.
                    btnReenviar.IsEnabled = true;
                }
            }
            catch (Exception)
            {
                // After the alert, failures close this modal and return to the page beneath it.
                await DisplayAlert("Atenção", "Ocorreu um erro ao tentar enviar a senha.", "OK");
                btnReenviar.IsEnabled = true;
                await Navigation.PopModalAsync(true);
            }
        }
    }
}
