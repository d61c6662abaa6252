/*
 * Builds a contact screen with a header image, three tappable phone labels and a name, e-mail and
 * message form, all inside one ScrollView. Tapping a phone label calls EfetuarChamada, which dials
 * through the Messaging plugin. The send button disables itself and calls EnviarEmail, which posts
 * the form to the web service and re-enables the button when it finishes. The Entry and Editor
 * fields and the button are kept as fields so the click handler and EnviarEmail can read, clear
 * and toggle them after the constructor has returned. The hardware back button swaps the shell's
 * detail back to MainPage instead of popping.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Plugin.Messaging;

namespace VelriTor
{
    public class ContatoPage : ContentPage
    {
        StackLayout stackPrincipal;
        StackLayout stackContato;
        Button btnEnviar;

        Entry txtNome;
        Entry txtEmail;
        Editor txtMensagem;

        /// <summary>
        /// Replaces the detail of the app's master-detail shell with a new NavigationPage around
        /// MainPage; returning true marks the back press as handled, so the default pop is skipped.
        /// The cast assumes Application.Current.MainPage is a MasterDetailPage and throws
        /// InvalidCastException otherwise.
        /// </summary>
        protected override bool OnBackButtonPressed ()
        {
            ((MasterDetailPage)Application.Current.MainPage).Detail = new NavigationPage(new MainPage());
            return true;
        }

        public ContatoPage ()
        {
            Title = "Contato";

            stackPrincipal = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness (0, 0, 0, 20)
            };

            stackContato = new StackLayout {
                Padding = new Thickness (6, 6, 6, 6),
                Margin = new Thickness (0, 0, 0, 6)
            };

            Image imgBg = new Image () {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "bgAppLeiloes.jpg",
            };
            stackPrincipal.Children.Add (imgBg);

            StackLayout stackTels = new StackLayout {
                BackgroundColor = Color.FromRgb (238, 238, 238),
            };

            // Headings use a -4 bottom margin so each sits tight against the phone label below it.
            Label lblCobranca = new Label {
                Text = "DEPTO.  DE COBRANÇA",
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness (0, 0, 0, -4)
            };

            Label lblTelCobranca = new Label {
                Text = "(11) 5555-0107 / FAX: (11) 5555-0106",
                BackgroundColor = Color.FromRgb (219, 219, 219),
                Margin = new Thickness (0, 0, 0, 4)
            };
            // The tap dials a fixed string in international format rather than parsing the
            // displayed text, so the label text and the dialed string must be edited together.
            lblTelCobranca.GestureRecognizers.Add (new TapGestureRecognizer () {
                Command = new Command (() => {
                    EfetuarChamada ("+551155550107");
                })
            });

            Label lblDocumentacao = new Label {
                Text = "DEPTO.  DE DOCUMENTAÇÃO",
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness (0, 0, 0, -4)
            };

            Label lblTelDocumentacao = new Label {
                Text = "(11) 5555-0105 / FAX: (11) 5555-0104",
                BackgroundColor = Color.FromRgb (219, 219, 219),
                Margin = new Thickness (0, 0, 0, 4)
            };
            lblTelDocumentacao.GestureRecognizers.Add (new TapGestureRecognizer () {
                Command = new Command (() => {
                    EfetuarChamada ("+551155550105");
                })
            });

            Label lblOutrasInformacoes = new Label {
                Text = "OUTRAS INFORMAÇÕES",
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness (0, 0, 0, -4)
            };

            Label lblTelOutrasInformacoes = new Label {
                Text = "(11) 5555-0100",
                BackgroundColor = Color.FromRgb (219, 219, 219),
                Margin = new Thickness (0, 0, 0, 4)
            };
            lblTelOutrasInformacoes.GestureRecognizers.Add (new TapGestureRecognizer () {
                Command = new Command (() => {
                    EfetuarChamada ("+551155550100");
                })
            });

            stackTels.Children.Add (lblCobranca);
            stackTels.Children.Add (lblTelCobranca);
            stackTels.Children.Add (lblDocumentacao);
            stackTels.Children.Add (lblTelDocumentacao);
            stackTels.Children.Add (lblOutrasInformacoes);
            stackTels.Children.Add (lblTelOutrasInformacoes);

            stackContato.Children.Add (stackTels);

            Label lblContato = new Label {
                Text = "ENVIAR E-MAIL",
                FontAttributes = FontAttributes.Bold
            };

            Label lblNome = new Label {
                Text = "Nome: ",
                Margin = new Thickness (0, 0, 0, -6)
            };

            txtNome = new Entry ();

            Label lblEmail = new Label {
                Text = "E-mail",
                Margin = new Thickness (0, 0, 0, -6)
            };

            txtEmail = new Entry ();

            Label lblMensagem = new Label {
                Text = "Mensagem",
                Margin = new Thickness (0, 0, 0, -6)
            };

            txtMensagem = new Editor {
                HeightRequest = 80
            };

            btnEnviar = new Button {
                Text = "Enviar Contato",
                BackgroundColor = App.corFundoBotaoPadrao,
                TextColor = App.corTextoBotaoPadrao
            };

            stackContato.Children.Add (lblContato);
            stackContato.Children.Add (lblNome);
            stackContato.Children.Add (txtNome);
            stackContato.Children.Add (lblEmail);
            stackContato.Children.Add (txtEmail);
            stackContato.Children.Add (lblMensagem);
            stackContato.Children.Add (txtMensagem);
            stackContato.Children.Add (btnEnviar);

            // Disabling the button first blocks repeat taps while the request is in flight;
            // EnviarEmail turns it back on after a success, a non-success status or an exception.
            // The handler does not await the send, so it returns at once.
            btnEnviar.Clicked += (e, x) => {
                btnEnviar.IsEnabled = false;
                EnviarEmail (txtNome.Text, txtEmail.Text, txtMensagem.Text);
            };


            stackPrincipal.Children.Add (stackContato);

            var scrView = new ScrollView {
                Content = stackPrincipal
            };

            Content = scrView;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it or observe its errors, so the
        /// try/catch is the only place failures are handled.
        /// </summary>
        async void EnviarEmail (string nome, string email, string mensagem)
        {
            try {
                using (var client = new HttpClient ()) {
                    // The relative path given to PostAsync is resolved against this base; under
                    // standard Uri rules the base needs a trailing slash, or its last segment is
                    // replaced.
                    client.BaseAddress = new Uri (App.webservice);

                    // Sent as application/x-www-form-urlencoded with three keys.
                    var form = new FormUrlEncodedContent (new List<KeyValuePair<string, string>> () {
                        new KeyValuePair<string, string>("nomeCliente", nome),
                        new KeyValuePair<string, string>("emailCliente", email),
                        new KeyValuePair<string, string>("mensagemCliente", mensagem)
                    });

					HttpResponseMessage response = await client.PostAsync("shared/enviarContato.asp", form);

                    // On a non-success status nothing is shown and the fields keep their text;
                    // only the button is re-enabled below.
                    if (response.IsSuccessStatusCode) {
                        string retorno = await response.Content.ReadAsStringAsync();
                        // The response body is shown as-is, and the fields are cleared only after
                        // the user dismisses the alert.
                        await DisplayAlert ("Atenção", retorno, "OK");

                        txtNome.Text = "";
                        txtEmail.Text = "";
                        txtMensagem.Text = "";
                    }

                    btnEnviar.IsEnabled = true;
                }
            } catch {
                await DisplayAlert ("Atenção", "Ocorreu um erro ao tentar enviar o contato.", "OK");
                btnEnviar.IsEnabled = true;
            }
        }

        /// <summary>
        /// Composes an HTML e-mail to App.emailContato and opens it in the device's mail app
        /// through the Messaging plugin; a null or empty body returns without doing anything.
        /// </summary>
        void EnviarEmailViaPhone (string assunto, string mensagem)
        {
            if (string.IsNullOrEmpty (mensagem))
                return;

            try {
                var email = MessagingPlugin.EmailMessenger;
                var emailMessage = new EmailMessageBuilder ()
                    .To (App.emailContato)
                    .Subject (assunto)
                    .BodyAsHtml (mensagem)
                    .Build ();

                email.SendEmail (emailMessage);
            } catch (Exception e) {
                // DisplayAlert is not awaited here, so the method returns while the alert is still
                // open.
                DisplayAlert ("Erro: ", e.Message, "OK");
            }
        }

        /// <summary>
        /// Dials only when the plugin reports that the device can place calls; otherwise the tap
        /// does nothing and no message is shown.
        /// </summary>
        void EfetuarChamada (string telefone)
        {
            try {
                var phoneDialer = MessagingPlugin.PhoneDialer;
                if (phoneDialer.CanMakePhoneCall) {
                    phoneDialer.MakePhoneCall (telefone, null);
                }
            } catch (Exception e) {
                DisplayAlert ("Erro: ", e.Message, "OK");
            }
        }

        /// <summary>
        /// Follows the same pattern as EfetuarChamada: the SMS goes to the platform only when
        /// CanSendSms is true, and exceptions are shown as an alert.
        /// </summary>
        void EnviarSms (string telefone, string mensagem)
        {
            try {
                var smsMessenger = MessagingPlugin.SmsMessenger;
                if (smsMessenger.CanSendSms) {
                    smsMessenger.SendSms (telefone, mensagem);
                }
            } catch (Exception e) {
                DisplayAlert ("Erro: ", e.Message, "OK");
            }
        }
    }
}
