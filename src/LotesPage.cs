/*
 * Lists lots either for one auction or for a free-text search, with one row template for both.
 * Each constructor first calls MontarLista, which creates stackPrincipal, the indicator and the
 * list, and then inserts its own controls at the top of that stack. ListarLotes fills the list
 * from a JSON array fetched at a relative path, and tapping a row opens LoteDetailPage modally
 * with the whole loaded list and the chosen lot.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using VelriTor.Models;
using Xamarin.Forms;

namespace VelriTor
{
    public class LotesPage : ContentPage
    {
        StackLayout stackPrincipal;
        ListView lstv;
        ActivityIndicator indicator;

        /// <summary>
        /// Loads the auction's lots at once with voltar true, so an empty or failed load leaves the
        /// page.
        /// </summary>
        public LotesPage (Leilao leilao)
        {
            this.Title = leilao.DataLeilao;
            this.MontarLista();

            var btnPregao = new Button {
                Text = "Pregão",
                BackgroundColor = App.corFundoBotaoPadrao,
                TextColor = App.corTextoBotaoPadrao
            };
            btnPregao.Clicked += (e, x) => {
                // A new LeiloesPregaoPage is built on each tap, so it reads the registrations
                // stored at that moment.
                this.Navigation.PushModalAsync(new LeiloesPregaoPage(leilao), true);
            };
            // Index 0 puts the button above the indicator and the list; stackPrincipal exists here
            // only because MontarLista ran first.
            this.stackPrincipal.Children.Insert(0, btnPregao);

            this.ListarLotes("shared/listarLotes.asp?leilaoId=" + leilao.LeilaoId, true);
        }

        /// <summary>
        /// Nothing loads until Buscar is tapped, and voltar is false so an empty or failed search
        /// keeps the search page open.
        /// </summary>
        public LotesPage ()
        {
            this.Title = "Buscar";
            this.MontarLista();

            var txBusca = new Entry {
                Placeholder = "Buscar",
                PlaceholderColor = Color.Gray
            };
            var btnBuscar = new Button {
                Text = "Buscar",
                BackgroundColor = App.corFundoBotaoPadrao,
                TextColor = App.corTextoBotaoPadrao
            };
            btnBuscar.Clicked += (e, x) => {
                // Null or empty text sends nothing; other text is escaped, so "carro azul"
                // requests shared/buscarLotes.asp?q=carro%20azul.
                if (!string.IsNullOrEmpty(txBusca.Text))
                {
                    this.ListarLotes("shared/buscarLotes.asp?q=" + Uri.EscapeDataString(txBusca.Text), false);
                }
            };
            // The resulting order is entry, button, indicator, list.
            this.stackPrincipal.Children.Insert(0, txBusca);
            this.stackPrincipal.Children.Insert(1, btnBuscar);
        }

        private void MontarLista(){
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
                ItemTemplate = new DataTemplate(typeof(Cells.LoteCell))
            };
            this.stackPrincipal.Children.Add(this.indicator);
            this.stackPrincipal.Children.Add(this.lstv);

            this.Content = this.stackPrincipal;

            this.lstv.ItemSelected += this.Lv_ItemSelected;
        }

        /// <summary>
        /// Follows the same flow as LeiloesPage.ListarLeiloes: a non-success status ends silently
        /// with an empty list.
        /// </summary>
        private async void ListarLotes(string pagina, bool voltar){
            this.lstv.ItemsSource = null;
            this.indicator.IsRunning = true;
            this.indicator.IsVisible = true;
            try{
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(App.webservice); //ASP
                    var result = await client.GetAsync(pagina);
                    if (result.IsSuccessStatusCode)
                    {
                        var resultJson = await result.Content.ReadAsStringAsync();
                        var resultObjeto = JsonConvert.DeserializeObject<List<Lote>>(resultJson);
                        if(resultObjeto.Count > 0){
                            this.lstv.ItemsSource = resultObjeto;
                            this.lstv.BackgroundColor = App.corCinzaPadrao;
                        }else{
                            await this.DisplayAlert("Atenção", "Nenhum lote encontrado.", "OK");
                            if (voltar) await this.Navigation.PopAsync(true);
                        }
                    }
                }
            }catch(Exception){
                await this.DisplayAlert("Atenção", "Ocorreu um erro ao carregar a página.", "OK");
                if (voltar) await this.Navigation.PopAsync(true);
            }finally{
                this.indicator.IsRunning = false;
                this.indicator.IsVisible = false;
            }
        }

        public async void Lv_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (this.lstv.SelectedItem == null)
            {
                return;
            }

            var objLote = this.lstv.SelectedItem as Lote;
            // The cast holds because ItemsSource is only ever set to the deserialized List<Lote>
            // or to null, and rows exist only while it is that list.
            await this.Navigation.PushModalAsync(new LoteDetailPage((List<Lote>)this.lstv.ItemsSource, objLote));

            // Clearing raises ItemSelected again with null, which the check above ignores.
            this.lstv.SelectedItem = null;
        }
    }
}
