/*
 * Holds three auction pages that share the logged-in client kept in App.clienteLogado. LeiloesPage
 * asks the web service for the auctions of one filter and opens LotesPage for the tapped row.
 * LeiloesHabilitaPage shows the bidding terms and, once they are accepted, posts a registration
 * request; a reply with a positive HabilitacaoId is added to App.clienteLogado.Habilitacoes.
 * LeiloesPregaoPage reads that same list in its constructor to build the live-bidding address, so
 * a registration has to be stored before that page is created for the address to be filled in.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using VelriTor.Models;
using Newtonsoft.Json;

using Plugin.Messaging;

namespace VelriTor
{
    /// <summary>
    /// Meant to be shown modally: both the Voltar button and a successful registration close it
    /// with PopModalAsync.
    /// </summary>
    public class LeiloesHabilitaPage : ContentPage
    {
        /// <summary>
        /// Reads App.clienteLogado.Apelido while building the text, so a logged-in client object
        /// must already be set when the page is constructed; leilaoId is kept only by the accept
        /// button's handler.
        /// </summary>
        public LeiloesHabilitaPage(int leilaoId)
        {
            this.Title = "Habilite-se";

            string strMensagem = "Prezado Sr.(a) " + App.clienteLogado.Apelido + Environment.NewLine + Environment.NewLine;
            strMensagem += "Ao solicitar a sua habilitação on-line neste leilão, você declara ter conhecimento do edital, regulamento do leilão e das condições de venda e pagamento." + Environment.NewLine + Environment.NewLine;
            strMensagem += "A liberação definitiva e permanente de seu cadastro para participação nos leilões, somente será efetivada após o envio dos documentos abaixo:" + Environment.NewLine + Environment.NewLine;
            strMensagem += "- (Pessoa Fisica: RG, CPF ou CNH e comprovante de residência atual)." + Environment.NewLine + Environment.NewLine;
            strMensagem += "- (Pessoa Juridica: CNPJ, contrato social e ultima alteração, RG, CPF ou CNH dos sócios e comprovante de residência).\t" + Environment.NewLine;

            var stackPrincipal = new StackLayout();

            // The 20-unit padding applies only to the text and buttons; the background image goes
            // straight into stackPrincipal so it spans the full width.
            var stack = new StackLayout {
                Padding = new Thickness (20, 20, 20, 20)
            };

            var imageBg = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            };

            imageBg.Source = "bgAppPages.jpg";

            stackPrincipal.Children.Add(imageBg);
            var labelTitulo = new Label
            {
                Text = "Habilite-se",
                FontSize = Device.GetNamedSize (NamedSize.Large, typeof(Label))
            };

            stack.Children.Add (labelTitulo);

            var label = new Label {
                Text = strMensagem
            };
            stack.Children.Add (label);

            var btnAceitar = new Button {
                Text = "Aceito as condições do leilão",
                BackgroundColor = App.corFundoBotaoPadrao,
                TextColor = App.corTextoBotaoPadrao
            };
            // The handler does not await the async void method, so the tap returns at once and the
            // alerts and the closing happen later on their own.
            btnAceitar.Clicked += (e, x) => {
                this.EfetuarHabilitacao (leilaoId);
            };
            stack.Children.Add (btnAceitar);

            var btnCancelar = new Button {
                Text = "Voltar",
                BackgroundColor = App.corFundoBotaoPadrao,
                TextColor = App.corTextoBotaoPadrao
            };
            btnCancelar.Clicked += (e, x) => {
                this.Navigation.PopModalAsync (true);
            };
            stack.Children.Add (btnCancelar);

            stackPrincipal.Children.Add (stack);

            var scroll = new ScrollView {
                Content = stackPrincipal
            };

            base.Content = scroll;
        }
        /// <summary>
        /// Sends the auction id, client id and nickname as a URL-encoded form and ends in one of
        /// four alerts: success followed by closing, refusal when the reply's HabilitacaoId is zero
        /// or less, an error when the status code is not a success, or the exception's own message.
        /// </summary>
        private async void EfetuarHabilitacao(int leilaoId){
            try{
                using (var client = new HttpClient())
                {
                    // The relative path is resolved against this base by the Uri rules, so a
                    // trailing slash matters: with a base path ending in "/app/" the post goes to
                    // /app/shared/clienteHabilitacao.asp, but with "/app" that last segment is
                    // replaced, giving /shared/clienteHabilitacao.asp.
                    client.BaseAddress = new Uri(App.webservice); //ASP
                    var content = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("LeilaoId", leilaoId.ToString()),
                        new KeyValuePair<string, string>("ClienteId", App.clienteLogado.ClienteId.ToString()),
                        new KeyValuePair<string, string>("ClienteApelido", App.clienteLogado.Apelido)
                    });
                    var result = await client.PostAsync("shared/clienteHabilitacao.asp", content);
                    if (result.IsSuccessStatusCode)
                    {
                        var resultJson = await result.Content.ReadAsStringAsync();
                        // A reply of the JSON literal null gives a null object, and reading
                        // HabilitacaoId then throws, which ends in the catch block's alert.
                        var resultObjeto = JsonConvert.DeserializeObject<Models.Habilitacao>(resultJson);
                        // A reply without a HabilitacaoId field deserializes it as 0 and so counts
                        // as a refusal.
                        if( resultObjeto.HabilitacaoId > 0 ){
                            // Only this in-memory list is updated; LeiloesPregaoPage later looks
                            // the auction up here to get the HabilitacaoId it puts in the bidding
                            // address.
                            App.clienteLogado.Habilitacoes.Add(resultObjeto);
                            await this.DisplayAlert("Atenção", "Habilitação efetivada com sucesso!", "OK");
                            await this.Navigation.PopModalAsync(true);
                        }else{
                            await this.DisplayAlert("Atenção", "Habilitação não efetivada.\n\nVerifique o status de seu cadastro em nosso site.", "OK");
                        }
                    }
                    else
                    {
                        await this.DisplayAlert("Atenção", "Ocorreu um erro ao tentar efetuar a habilitação.", "OK");
                    }
                }
            }catch(Exception exc){
                // Shows the raw exception text, for example from a network failure or malformed
                // JSON.
                await this.DisplayAlert("Atenção", exc.Message, "OK");
            }

        }
    }

    /// <summary>
    /// Lists the auctions of one filter; it must sit on a navigation stack, since its back button,
    /// an empty result and a failure all call PopAsync.
    /// </summary>
    public class LeiloesPage : ContentPage
    {
        StackLayout stackPrincipal;
        ListView lstv;
        ActivityIndicator indicator;
        /// <summary>
        /// Pops the page itself and returns true so the platform's default back handling does not
        /// run as well.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            this.Navigation.PopAsync(true);
            return true;
        }
        /// <summary>
        /// filtro is used twice, to pick the title and as the q value of the request; any number
        /// other than the Veiculos, Imoveis or Materiais values is titled Encerrados.
        /// </summary>
        public LeiloesPage (int filtro)
        {
            string titulo = "";
            switch(filtro){
                case (int)Filtros.Veiculos: titulo = "Veículos"; break;
                case (int)Filtros.Imoveis: titulo = "Imóveis"; break;
                case (int)Filtros.Materiais: titulo = "Materiais"; break;
                default: titulo = "Encerrados"; break;
            }
            this.Title = titulo;
            this.indicator = new ActivityIndicator{
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Gray
            };
            this.stackPrincipal = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            this.lstv = new ListView()
            {
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(typeof(Cells.LeilaoCell))
            };
            // The indicator sits above the list in the same stack and is visible only while
            // ListarLeiloes runs.
            this.stackPrincipal.Children.Add(this.indicator);
            this.stackPrincipal.Children.Add(this.lstv);

            this.Content = this.stackPrincipal;

            // Not awaited: the method runs up to its first await and returns, so the constructor
            // finishes before any data arrives and the selection handler attached next is in place
            // before any row exists.
            this.ListarLeiloes(filtro);
            this.lstv.ItemSelected += this.Lv_ItemSelected;
        }
        /// <summary>
        /// A non-success status leaves the list empty and hides the indicator without any alert;
        /// only an empty list or an exception tells the user and leaves the page.
        /// </summary>
        private async void ListarLeiloes(int filtro){
            this.lstv.ItemsSource = null;
            this.indicator.IsRunning = true;
            this.indicator.IsVisible = true;
            try{
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(App.webservice); //ASP
                    // The filter is sent as its integer value, so filtro 2 requests
                    // shared/agendaLeiloes.asp?q=2.
                    var result = await client.GetAsync("shared/agendaLeiloes.asp?q="+filtro);
                    if (result.IsSuccessStatusCode)
                    {
                        var resultJson = await result.Content.ReadAsStringAsync();
                        var resultObjeto = JsonConvert.DeserializeObject<List<Leilao>>(resultJson);
                        if(resultObjeto.Count > 0){
                            this.lstv.ItemsSource = resultObjeto;
                            this.lstv.BackgroundColor = App.corCinzaPadrao;
                        }else{
                            await this.DisplayAlert("Atenção", "Nenhum leilão encontrado.", "OK");
                            await this.Navigation.PopAsync(true);
                        }
                    }
                }
            }catch(Exception exc){
                // Any exception, including the null from deserializing the JSON literal null, ends
                // here and also leaves the page.
                await this.DisplayAlert("Atenção", "Ocorreu um erro ao carregar a página.", "OK");
                await this.Navigation.PopAsync(true);
            }finally{
                // Runs on every path, even after the page has already been popped.
                this.indicator.IsRunning = false;
                this.indicator.IsVisible = false;
            }
        }
        public async void Lv_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises ItemSelected again with no selection; this return
            // keeps that second call from navigating.
            if (this.lstv.SelectedItem == null)
            {
                return;
            }

            var objLeilao = this.lstv.SelectedItem as Leilao;
            await this.Navigation.PushAsync(new LotesPage(objLeilao));
            
            // Cleared after the push so that tapping the same auction again raises ItemSelected.
            this.lstv.SelectedItem = null;
        }
    }

    /// <summary>
    /// Shows the live-bidding site for one auction in a WebView under a Voltar button; LotesPage
    /// opens it modally, which is why Voltar pops the modal stack.
    /// </summary>
    public class LeiloesPregaoPage : ContentPage
    {
        StackLayout stackPrincipal;
        /// <summary>
        /// Stays empty unless the client is logged in and has a stored registration for this
        /// auction.
        /// </summary>
        string uriPregao = "";
        public LeiloesPregaoPage (Leilao leilao)
        {
            // A ClienteId above zero is taken as a logged-in client.
            if( App.clienteLogado.ClienteId > 0 ){
                // If several registrations match this auction, the first one is used.
                var objHabilitado = App.clienteLogado.Habilitacoes.Where(x => x.LeilaoId == leilao.LeilaoId).FirstOrDefault();
                if( objHabilitado != null ){
                    // Only the nickname is escaped, since the three ids are integers; for auction
                    // 15, client 42, registration 7 and nickname "a b" the address ends in
                    // /clientes/redirecionaleilao/token/15&42&7&a%20b&isapp=1.
                    this.uriPregao = App.uriPregao + "/clientes/redirecionaleilao/token/"+leilao.LeilaoId+"&"+App.clienteLogado.ClienteId+"&"+objHabilitado.HabilitacaoId+"&"+Uri.EscapeDataString(App.clienteLogado.Apelido)+"&isapp=1";
                }
            }

            this.Title = leilao.DataLeilao;

            this.stackPrincipal = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            var btnFechar = new Button {
                BackgroundColor = Color.White,
                TextColor = Color.Gray,
                Text = "Voltar",
                Margin = new Thickness(0,10,0,0)
            };
            btnFechar.Clicked += (e, x) => {
                this.Navigation.PopModalAsync(true);
            };
            // The string becomes a UrlWebViewSource; the address is fixed when the page is built,
            // so a registration stored while the page is open is not picked up.
            var wv = new WebView
            {
                Source = this.uriPregao,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            this.stackPrincipal.Children.Add(btnFechar);
            this.stackPrincipal.Children.Add(wv);

            this.Content = this.stackPrincipal;
        }
    }
}
