/*
 * Builds a modal sign-in screen over a background image and posts the nickname and password as
 * form fields to the web service's login script. The Entrar handler disables the shared btnLogin
 * field, then starts EfetuarLogin, which re-enables the button once the request finishes or fails.
 * A JSON reply with a positive ClienteId is stored in App.clienteLogado and the modal is closed;
 * otherwise the user is told the client was not found. The forgotten-password button opens
 * ClienteLoginGetSenhaPage as a further modal, and Voltar pops the current modal.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using VelriTor.Models;

namespace VelriTor
{
    public class ClienteLoginPage : ContentPage
    {
        /// <summary>
        /// Kept as a field rather than a local so EfetuarLogin can re-enable it after the
        /// asynchronous request.
        /// </summary>
        Button btnLogin;
        public ClienteLoginPage()
        {
            this.Title = "Login";
            // stackPrincipal puts the background image above the padded form stack, and the whole
            // is wrapped in a ScrollView at the end so the fields can still be scrolled to on
            // small screens.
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

            Label lbText = new Label { Text = "Efetuar Login", FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) };

            Entry txApelido = new Entry
            {
                Placeholder = "Apelido",
                PlaceholderColor = Color.Gray
            };

            Entry txSenha = new Entry
            {
                Placeholder = "Senha",
                IsPassword = true
            };

            btnLogin = new Button
            {
                Text = "Entrar",
                BackgroundColor = App.corFundoBotaoPadrao,
                TextColor = App.corTextoBotaoPadrao
            };

            
            // Both fields must be non-empty, or the click does nothing and shows no message.
            // Disabling the button before the call keeps repeated taps from sending parallel
            // requests while one is pending.
            btnLogin.Clicked += (e, x) =>
            {
                string apelido = txApelido.Text;
                string senha = txSenha.Text;
                if (!string.IsNullOrEmpty(apelido) && !string.IsNullOrEmpty(senha))
                {
                    btnLogin.IsEnabled = false;
                    // Not awaited: the handler returns at once, and the method reports back only
                    // through alerts and the button state.
                    EfetuarLogin(apelido, senha);
                }
            };


            Button btnGetSenha = new Button
            {
                Text = "Esqueci minha senha",
                BackgroundColor = App.corFundoBotaoPadrao,
                TextColor = App.corTextoBotaoPadrao
            };

            btnGetSenha.Clicked += (e, x) => {
                // Pushed on top of this modal, so that page's Voltar pops back here.
                Navigation.PushModalAsync(new ClienteLoginGetSenhaPage());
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
            stackPage.Children.Add(txApelido);
            stackPage.Children.Add(txSenha);
            stackPage.Children.Add(btnLogin);
            stackPage.Children.Add(btnGetSenha);
            stackPage.Children.Add(btnVoltar);

            stackPrincipal.Children.Add(stackPage);

            ScrollView scroll = new ScrollView();
            scroll.Content = stackPrincipal;

            this.Content = scroll;
        }

        /// <summary>
        /// Because the method is async void, exceptions cannot reach the caller and are all handled
        /// in the catch below.
        /// </summary>
        private async void EfetuarLogin(string login, string password)
        {
            try
            {
                // A new HttpClient is created for each attempt and disposed when the block ends;
                // the relative script path is resolved against App.webservice.
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(App.webservice);

                    // Sent as application/x-www-form-urlencoded with the keys u and p.
                    var input = new FormUrlEncodedContent(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("u", login), new KeyValuePair<string, string>("p", password) });
                    var response = await client.PostAsync("shared/clienteLogin.asp", input);
                    // On a non-success status no alert appears, and only the button is re-enabled.
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        var cliente = JsonConvert.DeserializeObject<Cliente>(content);

                        // A ClienteId above zero marks a matched client; any other value falls
                        // through to the not-found message.
                        if (cliente.ClienteId > 0)
                        {
                            // Stored on App, so the signed-in client outlives this page.
                            App.clienteLogado = cliente;
                            await DisplayAlert("Login efetuado com sucesso!", "Olá " + cliente.Apelido, "OK");
                            // Closes this modal only after the greeting is dismissed.
                            await Navigation.PopModalAsync(true);
                        }
                        else
                        {
                            await DisplayAlert("Atenção", "Cliente não encontrado.", "OK");
                        }
                    }
                    btnLogin.IsEnabled = true;
                }
            }
            catch (Exception)
            {
                // Any exception, including a network error or malformed JSON, ends here. The user
                // is alerted and the modal is closed instead of staying open for a retry.
                await DisplayAlert("Atenção", "Ocorreu um erro ao tentar efetuar o login.", "OK");
                btnLogin.IsEnabled = true;
                await Navigation.PopModalAsync(true);
            }
        }
    }
}
