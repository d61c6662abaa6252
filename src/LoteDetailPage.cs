/*
 * Displays one auction lot and lets the signed-in client bid on it. The constructor builds the
 * whole layout into a vertical stack inside a ScrollView: a photo carousel, start and increment
 * values, the highest bid, the status, HTML description and notes, and a bid list. It then starts
 * a five-second recurring task that calls ListarLances. ListarFotos and ListarLances fetch JSON
 * from App.webservice and write into both the controls and loteSelecionado. EfetuarLance posts a
 * bid and, when it is accepted, reloads the bids. Only the hardware back button and the Voltar
 * button stop the timer, and both then close this modal page.
 */
using System.Collections.Generic; 
using VelriTor.Cells;
using VelriTor.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace VelriTor
{



    public class LoteDetailPage : ContentPage
    {
        
        /// <summary>
        /// Polls the bid list every five seconds. It is created and started in the constructor and
        /// stopped only by OnBackButtonPressed and the Voltar handler, so any other way of closing
        /// the page leaves it running.
        /// </summary>
        Util.RecurringTask timer;
        /// <summary>
        /// The lot on screen. ListarFotos overwrites its Fotos, and ListarLances overwrites its
        /// Lances and UltimoLance.
        /// </summary>
        Lote loteSelecionado;
        StackLayout stackPrincipal;
        CarouselView carouselView;
        ListView listLances;
        /// <summary>
        /// The three highest-bid labels start empty and are filled only by ListarLances from the
        /// first element of the returned bid list; lbStatus starts from the lot's own StatusLote.
        /// </summary>
        Label lblMaiorValorLance, lblMaiorValorApelido, lblMaiorValorData, lbStatus;
        /// <summary>
        /// Disabled from the moment the client confirms a bid until EfetuarLance gets a response or
        /// catches an exception, so a second bid cannot be posted while one is in flight.
        /// </summary>
        Button btnLancar;
        /// <summary>
        /// Set when a bid load throws, so a run of failed polls shows the error alert only once. It
        /// is cleared whenever a request completes without throwing.
        /// </summary>
        bool erroLances;
        
        /// <summary>
        /// Stops the polling before popping the modal, so ListarLances stops firing after the page
        /// is gone. Returning true tells the platform the back press is handled and it should not
        /// navigate itself.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            timer.Stop();
            Navigation.PopModalAsync(true);
            return true;
        }

        /// <summary>
        /// Reads Length on Descricao and Observacoes, so both must be non-null on the given lote.
        /// </summary>
        public LoteDetailPage(List<Lote> lista, Lote lote)
        {
            // The lambda discards the async-void call, so a slow request does not delay the next
            // tick and two loads can overlap.
            timer = new Util.RecurringTask(() => ListarLances(), TimeSpan.FromSeconds(5));
            timer.Start();
            loteSelecionado = lote;
            Title = loteSelecionado.DataLeilao + "  - Lote: " + loteSelecionado.LoteNumero;

            stackPrincipal = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            carouselView = new CarouselView
            {
                ItemTemplate = new DataTemplate(typeof(FotoCell)),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 270
            };
            // Binds each FotoCell image to the ImagemSource property of the Foto item it shows.
            carouselView.ItemTemplate.SetBinding(Image.SourceProperty, "ImagemSource");
            stackPrincipal.Children.Add(carouselView);
            // Not awaited. The carousel stays empty until the photos arrive, and stays empty for
            // good if the request fails.
            ListarFotos();

            // The -70 top margin pulls this swipe hint up so it overlaps the bottom of the
            // 270-high carousel.
            stackPrincipal.Children.Add(new Image
            {
                HeightRequest = 50,
                Margin = new Thickness(0d, -70d, 0d, 10d),
                Source = "swipe2.png",
            });

            var lblLote = new Label {  FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                Text = "Lote: " };
            var lblNumeroLote = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = loteSelecionado.LoteNumero };
            var lblInicial = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "Inicial: " + loteSelecionado.ValorInicial };
            var lblIncremento = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "Increm.: " + loteSelecionado.ValorIncremento };

            var stackInicialIncremento = new StackLayout { WidthRequest = 160 };
            stackInicialIncremento.Children.Add(lblLote);
            stackInicialIncremento.Children.Add(lblNumeroLote);
            stackInicialIncremento.Children.Add(lblInicial);
            stackInicialIncremento.Children.Add(lblIncremento);

            var lblMaiorValor = new Label {  FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                Text = "Maior Valor: " };
            lblMaiorValorLance = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
            };
            lblMaiorValorApelido = new Label {  FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(0d, 0d, 0d, 0d)
            };
            lblMaiorValorData = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(0d, 0d, 0d, 0d)
            };
            var stackMaiorValor = new StackLayout{ WidthRequest = 160 };
            stackMaiorValor.Children.Add(lblMaiorValor);
            stackMaiorValor.Children.Add(lblMaiorValorLance);
            stackMaiorValor.Children.Add(lblMaiorValorApelido);
            stackMaiorValor.Children.Add(lblMaiorValorData);

            var stackInicialMaiorValor = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = App.corCinzaPadrao,
                Padding = new Thickness(4, 4, 4, 4),
                Margin = new Thickness(4, 4, 4, 4),
            };
            stackInicialMaiorValor.Children.Add(stackInicialIncremento);
            stackInicialMaiorValor.Children.Add(stackMaiorValor);
            stackPrincipal.Children.Add(stackInicialMaiorValor);

            lbStatus = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Margin = new Thickness(4, 4, 4, 4),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = loteSelecionado.StatusLote
            };
            stackPrincipal.Children.Add(lbStatus);

            btnLancar = new Button
            {
                Text = "Lançar + " + loteSelecionado.ValorIncremento,
                BackgroundColor = App.corFundoBotaoPadrao,
                TextColor = App.corTextoBotaoPadrao,
                Margin = new Thickness(4, 4, 4, 0)
            };
            // A ClienteId of 0 means no client is signed in, so the login page opens instead of a
            // bid. Otherwise the client must confirm first. The button is disabled before
            // EfetuarLance runs, and that method is what re-enables it.
            btnLancar.Clicked += async (e, x) =>
            {
                if (App.clienteLogado.ClienteId == 0)
                {
                    await Navigation.PushModalAsync(new ClienteLoginPage());

                    return;
                }
                if (await DisplayAlert("Atenção", "Deseja realmente efetuar este lance?", "Sim", "Não"))
                {
                    btnLancar.IsEnabled = false;
                    // EfetuarLance is async void, so the handler returns right away while the post
                    // continues.
                    EfetuarLance();
                }
            };
            
            var btnLanceAuto = new Button
            {
                Text = "Lance Automático",
                BackgroundColor = App.corFundoBotaoPadrao,
                TextColor = App.corTextoBotaoPadrao,
                Margin = new Thickness(4, 4, 4, 0)
            };
            btnLanceAuto.Clicked += async (e, x) =>
            {
                if (App.clienteLogado.ClienteId == 0)
                {
                    await Navigation.PushModalAsync(new ClienteLoginPage());

                    return;
                }
                // Passes this page as well as the lot, so the automatic-bid page can reach back
                // into it.
                await Navigation.PushModalAsync(new LoteLanceAutoPage(loteSelecionado, this));
            };
            var btnVoltar = new Button
            {
                Text = "Voltar",
                BackgroundColor = App.corFundoBotaoPadrao,
                TextColor = App.corTextoBotaoPadrao,
                Margin = new Thickness(4, 4, 4, 0)
            };
            // Stops the timer first, for the same reason as OnBackButtonPressed. The pop itself is
            // not awaited.
            btnVoltar.Clicked += (e, x) => 
            {
                timer.Stop();
                Navigation.PopModalAsync();
            };
            stackPrincipal.Children.Add(btnLancar);
            stackPrincipal.Children.Add(btnLanceAuto);
            stackPrincipal.Children.Add(btnVoltar);


            // Estimates the description height from its text length. The first 140 characters are
            // free, each further 40 count as one line, the minimum is 3 lines, and each line is 25
            // units. For example, 400 characters gives (400-140)/40 = 6 lines, or 150 units. A
            // 100-character text gives -1, which is clamped to 3, or 75 units.
            var linhasDescricao = (loteSelecionado.Descricao.Length - 140) / 40;

            var wbSobreLote = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = (linhasDescricao < 3 ? 3 : linhasDescricao) * 25
            };
            // A description containing the video_youtube marker is given a minimum height of 196
            // units.
            if (loteSelecionado.Descricao.Contains("video_youtube"))
            {
                wbSobreLote.MinimumHeightRequest = 196;
            }
            wbSobreLote.Source = new HtmlWebViewSource
            {
                Html = loteSelecionado.Descricao,
            };
            stackPrincipal.Children.Add(wbSobreLote);


            var lblInfoIlustrativo = new Label
            {
                Text = loteSelecionado.InfoIlustrativo,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 0, -2),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };
            var lblInfoDespesa = new Label
            {
                Text = loteSelecionado.InfoDespesa,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 0, -2),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };

            var lblInfoRemocao = new Label
            {
                Text = loteSelecionado.InfoRemocao,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 0, -2),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };
            var lblInfoVisita = new Label
            {
                Text = loteSelecionado.InfoVisita,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 0, -2),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };

            StackLayout stackInfoLote = new StackLayout
            {
                Padding = new Thickness(4, 4, 4, 4),
                Margin = new Thickness(4, 4, 4, 4),
            };
            // InfoIlustrativo is always shown. The other three labels are added only when their
            // text is not the empty string, so a null value is still added.
            stackInfoLote.Children.Add(lblInfoIlustrativo);
            if (loteSelecionado.InfoDespesa != "") stackInfoLote.Children.Add(lblInfoDespesa);
            if (loteSelecionado.InfoRemocao != "") stackInfoLote.Children.Add(lblInfoRemocao);
            if (loteSelecionado.InfoVisita != "") stackInfoLote.Children.Add(lblInfoVisita);
            stackPrincipal.Children.Add(stackInfoLote);



            // Uses the same estimate with 45 characters per line and 22 units per line. For
            // example, 500 characters gives (500-140)/45 = 8 lines, or 176 units.
            var linhasObservacoes = (loteSelecionado.Observacoes.Length - 140) / 45;


            var wbObservacoes = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = new HtmlWebViewSource
                {
                    Html = loteSelecionado.Observacoes,
                },
                HeightRequest = (linhasObservacoes < 3 ? 3 : linhasObservacoes) * 22
            };
            stackPrincipal.Children.Add(wbObservacoes);



            var lblLanceInfo = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "Lista de Lances",
                HeightRequest = 50
            };
            listLances = new ListView
            {
                ItemTemplate = new DataTemplate(typeof(LanceCell)),
                HasUnevenRows = true
            };
            // The first bid load, not awaited; the timer handles the reloads after it.
            ListarLances();



            // The bid section has a fixed height of 130, and that includes the 50-high heading
            // label.
            var stackLance = new StackLayout
            {
                BackgroundColor = App.corCinzaPadrao,
                Padding = new Thickness(4, 4, 4, 4),
                Margin = new Thickness(4, 4, 4, 20),
                HeightRequest = 130
            };
            stackLance.Children.Add(lblLanceInfo);
            stackLance.Children.Add(listLances);
            stackPrincipal.Children.Add(stackLance);


            var scrollView = new ScrollView
            {
                Content = stackPrincipal
            };
            Content = scrollView;

        }


        /// <summary>
        /// Sets Fotos to null first, so it stays null whenever the request fails, returns a
        /// non-success status or yields no list. Exceptions are swallowed, so a photo failure is
        /// never shown to the user.
        /// </summary>
        async void ListarFotos()
        {
            loteSelecionado.Fotos = null;
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(App.webservice);
                    // The auction id and the lot number go straight into the query string; the lot
                    // number is not URL-encoded.
                    HttpResponseMessage response = await client.GetAsync("shared/listarFotos.asp?leilaoId=" + loteSelecionado.LeilaoId.ToString() + "&lote=" + loteSelecionado.LoteNumero);
                    if (response.IsSuccessStatusCode)
                    {
                        var stringContent = await response.Content.ReadAsStringAsync();
                        var contentJsonConvertido = JsonConvert.DeserializeObject<List<Foto>>(stringContent);
                        if (contentJsonConvertido != null)
                        {
                            // The carousel and the lot get the same list instance.
                            carouselView.ItemsSource = contentJsonConvertido;
                            loteSelecionado.Fotos = contentJsonConvertido;
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Clears Lances at the start, so Lances stays null after a non-success status or an
        /// exception. On success, the first element of the returned list becomes UltimoLance and
        /// fills the highest-bid labels and the status. If the body deserializes to null, reading
        /// Count throws and the error path runs.
        /// </summary>
        public async void ListarLances()
        {
            loteSelecionado.Lances = null;
            try
            {
                
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(App.webservice);
                    HttpResponseMessage response = await client.GetAsync("shared/listarLances.asp?leilaoId=" + loteSelecionado.LeilaoId.ToString() + "&lote=" + loteSelecionado.LoteNumero);
                    if (response.IsSuccessStatusCode)
                    {
                        var stringContent = await response.Content.ReadAsStringAsync();
                        var contentJsonConvertido = JsonConvert.DeserializeObject<List<Lance>>(stringContent);
                        if (contentJsonConvertido.Count>0)
                        {
                            listLances.ItemsSource = contentJsonConvertido;
                            loteSelecionado.Lances = contentJsonConvertido;

                            loteSelecionado.UltimoLance = contentJsonConvertido[0];
                            lblMaiorValorLance.Text = loteSelecionado.UltimoLance.ValorLance;
                            lblMaiorValorApelido.Text = "Apelido: " + loteSelecionado.UltimoLance.Apelido;
                            lblMaiorValorData.Text = loteSelecionado.UltimoLance.DataLance;
                            lbStatus.Text = loteSelecionado.UltimoLance.StatusLote;
                        }
                        else
                        {
                            // Only the nickname label changes here. Any value, date or status
                            // shown from an earlier load stays on screen.
                            lblMaiorValorApelido.Text = "Aguardando lances...";
                        }
                    }
                    // Reached after any response, success or not. That re-arms the alert so the
                    // next failure is shown again.
                    erroLances = false;
                }
            }
            catch
            {
                // While the network is down, the five-second polls throw again and again; this
                // check lets only the first failure show an alert.
                if (erroLances)
                    return;
                erroLances = true;
                await DisplayAlert("Atenção", "Ocorreu um erro ao tentar carregar os lances.", "OK");

            }
        }

        /// <summary>
        /// Posts the auction id, lot number and client identity as a form. No bid amount is sent.
        /// Whether the bid went through is read from the Lance object the server sends back.
        /// </summary>
        async void EfetuarLance()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(App.webservice);
                    var valoresForm = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("LeilaoId", loteSelecionado.LeilaoId.ToString()),
                        new KeyValuePair<string, string>("Lote", loteSelecionado.LoteNumero.ToString()),
                        new KeyValuePair<string, string>("ClienteId", App.clienteLogado.ClienteId.ToString()),
                        new KeyValuePair<string, string>("ClienteApelido", App.clienteLogado.Apelido)
                    });
                    HttpResponseMessage response = await client.PostAsync("shared/clienteLance.asp", valoresForm);
                    // Re-enabled as soon as any response arrives. For a non-success status nothing
                    // is shown beyond this. An exception is handled by the catch, which also
                    // re-enables the button.
                    btnLancar.IsEnabled = true;
                    if (response.IsSuccessStatusCode)
                    {

                        var stringContent = await response.Content.ReadAsStringAsync();
                        var contentJsonConvertido = JsonConvert.DeserializeObject<Lance>(stringContent);
                        // A returned ClienteId that is not positive is reported with the generic
                        // "not placed" alert. Otherwise one of three branches shows the server's
                        // ClienteLanceStatus text.
                        if (contentJsonConvertido.ClienteId > 0)
                        {
                            // A client who is not enabled for this auction sees the message and is
                            // then sent to LeiloesHabilitaPage for the same auction id.
                            if (!contentJsonConvertido.ClienteHabilitado)
                            {
                                await DisplayAlert("Atenção", contentJsonConvertido.ClienteLanceStatus, "OK");
                                await Navigation.PushModalAsync(new LeiloesHabilitaPage(loteSelecionado.LeilaoId));
                            }
                            else if (!contentJsonConvertido.ClienteLancaSucata)
                            {
                                await DisplayAlert("Atenção", contentJsonConvertido.ClienteLanceStatus, "OK");
                            }
                            else
                            {
                                // The bid went through, so the list is reloaded without waiting
                                // for it, and the message shows while the reload runs.
                                ListarLances();
                                await DisplayAlert("Atenção", contentJsonConvertido.ClienteLanceStatus, "OK");

                            }
                        }
                        else await DisplayAlert("Atenção", "Lance não efetuado!", "OK");
                    }
                }
            }
            catch
            {
                // Covers network errors and deserialization errors. The button is re-enabled after
                // the alert is dismissed.
                await DisplayAlert("Atenção", "Ocorreu um erro ao tentar gravar um lance.", "OK");
                btnLancar.IsEnabled = true;
            }
        }
    }
}
