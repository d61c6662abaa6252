/*
 * Lists a fixed set of four Endereco records in a ListView under a header image, with each row
 * drawn by EnderecoCell. The constructor fills listaDeEnderecos through MontarEnderecos before it
 * builds the ListView, because ItemsSource takes the list reference at that moment. Selecting a
 * row opens EnderecoDetailPage modally for that record and then clears the selection. As on the
 * other menu pages, the hardware back button resets the shell's detail to MainPage.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using VelriTor.Models;
using VelriTor.Cells;

namespace VelriTor
{
    public class EnderecosPage : ContentPage
    {
        StackLayout stackPrincipal;

        List<Endereco> listaDeEnderecos;


        protected override bool OnBackButtonPressed ()
        {
            ((MasterDetailPage)Application.Current.MainPage).Detail = new NavigationPage(new MainPage());
            return true;
        }

        ListView lstv;

        public EnderecosPage()
        {
            Title = "Endereços";
            // Must run before the ListView is created below; if it ran later, ItemsSource would be
            // set to null and the list would show empty.
            MontarEnderecos();

            stackPrincipal = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            Image imgBg = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "bgAppLeiloes.jpg",
                Margin = new Thickness(0, 0, 0, 15)
            };
            stackPrincipal.Children.Add(imgBg);

            DataTemplate celulaTemplate = new DataTemplate(typeof(EnderecoCell));
            // HasUnevenRows lets each EnderecoCell size its own height instead of sharing one row
            // height.
            lstv = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = celulaTemplate,
                ItemsSource = listaDeEnderecos
            };
            lstv.ItemSelected += Lv_ItemSelected;

            stackPrincipal.Children.Add(lstv);

            var scrView = new ScrollView()
            {
                Content = stackPrincipal
            };

            Content = scrView;
        }

        void MontarEnderecos()
        {
            // Each MapaUrl repeats the record's Latitude and Longitude after the @ sign, so
            // changing a coordinate means updating both places. Coordinates are kept as strings,
            // not numbers.
            listaDeEnderecos = new List<Endereco>
            { 		
                new Endereco {
                    Id = 1,
                    NomeLocal = "Escritório",
                    Logradouro = "Rua Exemplo, 100 - Centro",
                    Bairro = "Centro",
                    Cidade = "São Paulo",
                    Estado = "SP",
                    Telefone = "(11) 5555-0100",
                    Latitude = "-23.5500000",
                    Longitude = "-46.6300000",
                    MapaUrl = "https://www.google.com.br/maps/place/Rua+Exemplo,+100+-+Centro,+S%C3%A3o+Paulo+-+SP/@-23.5500000,-46.6300000,17z"
                },
                new Endereco {
                    Id = 2,
                    NomeLocal = "Pátio Santo André",
                    Logradouro = "Av. Exemplo, 200 ",
                    Bairro = "Centro",
                    Cidade = "Santo André",
                    Estado = "SP",
                    Telefone = "(11) 5555-0201",
                    Latitude = "-23.6500000",
                    Longitude = "-46.5100000",
                    MapaUrl = "https://www.google.com.br/maps/place/Av.+Exemplo,+200+-+Centro,+Santo+Andr%C3%A9+-+SP/@-23.6500000,-46.5100000,17z"
                },
                new Endereco {
                    Id = 3,
                    NomeLocal = "Pátio Utinga",
                    Logradouro = "Av. Exemplo, 300",
                    Bairro = "Centro",
                    Cidade = "Santo André",
                    Estado = "SP",
                    Telefone = "(11) 5555-0301",
                    Latitude = "-23.6100000",
                    Longitude = "-46.5400000",
                    MapaUrl = "https://www.google.com.br/maps/place/Av.+Exemplo,+300+-+Centro,+Santo+Andr%C3%A9+-+SP/@-23.6100000,-46.5400000,17z"
                },
                new Endereco {
                    Id = 4,
                    NomeLocal = "Pátio Santa Bárbara",
                    Logradouro = "Av. Exemplo, 400",
                    Bairro = "Centro",
                    Cidade = "Santa Bárbara D'Oeste",
                    Estado = "SP",
                    Telefone = "(19) 5555-0401",
                    Latitude = "-22.7600000",
                    Longitude = "-47.3800000",
                    MapaUrl = "https://www.google.com.br/maps/place/Av.+Exemplo,+400+-+Centro,+Santa+B%C3%A1rbara+D'Oeste+-+SP/@-22.7600000,-47.3800000,17z"
                }
            };
        }

        /// <summary>
        /// Setting SelectedItem to null at the end raises ItemSelected again with no selection, and
        /// the null check ends that second call. Clearing also lets the same row be tapped again,
        /// since ItemSelected does not fire for an item that is already selected.
        /// </summary>
        void Lv_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lstv.SelectedItem == null)
                return;
            try
            {
                var item = lstv.SelectedItem as Endereco;
                // The push is not awaited, so the selection is cleared while the modal page is
                // still opening. A non-Endereco item becomes null and makes the detail constructor
                // throw, which the catch turns into an alert.
                Navigation.PushModalAsync(new EnderecoDetailPage(item));
                lstv.SelectedItem = null;
            }
            catch (Exception ex)
            {
                DisplayAlert("Erro!", ex.Message, "OK");
            }
        }

    }
}
