/*
 * Side menu of a master-detail app: CarregarMenu fills a list of Menu entries, the constructor
 * binds them to a ListView below a header image, and Lv_ItemSelected routes each tap. The entry
 * without a TargetType asks for confirmation and closes the app on Android. The login entry opens
 * modally. Every other entry is instantiated from its type and set, wrapped in a new
 * NavigationPage, as the Detail of the MasterDetailPage held in Application.Current.MainPage.
 */
using VelriTor.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Menu = VelriTor.Models.Menu;

namespace VelriTor
{
    public class MenuPage : ContentPage
    {
        StackLayout stackPrincipal;
        List<Menu> listaMenu;
        ListView lstvMenu;

        public MenuPage()
        {
            Title = "Menu";
            // CarregarMenu must run before ItemsSource is assigned below, otherwise listaMenu
            // would still be null.
            CarregarMenu();

            stackPrincipal = new StackLayout { Orientation = StackOrientation.Vertical };

            lstvMenu = new ListView
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var textCell = new TextCell();
                    textCell.SetBinding(TextCell.TextProperty, "Descricao");
                    textCell.TextColor = Color.Black;
                    return textCell;
                })
            };

            lstvMenu.ItemsSource = listaMenu;
            lstvMenu.ItemSelected += Lv_ItemSelected;

            var imagem = new Image { Source = "bgAppMenu.jpg" };

            stackPrincipal.Children.Add(imagem);
            stackPrincipal.Children.Add(lstvMenu);

            Content = stackPrincipal;
        }

        public void CarregarMenu()
        {
            listaMenu = new List<Menu>();
            listaMenu.Add(new Menu { Opcao = 0, Descricao = "Home", TargetType = typeof(MainPage) });
            listaMenu.Add(new Menu { Opcao = 1, Descricao = "Login", TargetType = typeof(ClienteLoginPage) });
            listaMenu.Add(new Menu { Opcao = 2, Descricao = "Leilões", TargetType = typeof(FiltroPage) });
            listaMenu.Add(new Menu { Opcao = 3, Descricao = "Buscar", TargetType = typeof(LotesPage) });
            listaMenu.Add(new Menu { Opcao = 4, Descricao = "Cadastro", TargetType = typeof(CadastroPage) });
            listaMenu.Add(new Menu { Opcao = 5, Descricao = "Contato", TargetType = typeof(ContatoPage) });
            listaMenu.Add(new Menu { Opcao = 6, Descricao = "Endereços", TargetType = typeof(EnderecosPage) });
            // Sair has no TargetType, and that null type is how Lv_ItemSelected recognizes the
            // exit entry.
            listaMenu.Add(new Menu { Opcao = 7, Descricao = "Sair" });
        }

        public async void Lv_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem at the end raises ItemSelected again with no item selected;
            // this guard ends that second call.
            if (lstvMenu.SelectedItem == null)
                return;

            Menu itemSelecionado = lstvMenu.SelectedItem as Menu;

            if (itemSelecionado.TargetType == null)//é Exit =7
            {
                // On other platforms the exit entry does nothing beyond clearing the selection.
                if (Device.OS == TargetPlatform.Android)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        bool answer = await DisplayAlert("Atenção", "Deseja encerrar o APP?", "Sim", "Não");
                        if (answer)
                        {
                            DependencyService.Get<IAndroidMethods>().CloseApp();
                        }
                    });
                }
            }
            else if (itemSelecionado.Opcao == 1)
            {
                // Login is pushed modally over the whole master-detail page instead of replacing
                // Detail.
                await Navigation.PushModalAsync(new ClienteLoginPage());
            }
            else
            {
                //Pega a tela principal
                var tela = Application.Current.MainPage as MasterDetailPage;

                //Instancia do objeto da Page de destino
                Page page = (Page)Activator.CreateInstance(itemSelecionado.TargetType);

                //Define a Detail como uma Navegacao
                tela.Detail = new NavigationPage(page);
            }

            // Resetting the selection lets the same entry be tapped again, because ItemSelected
            // fires only when the selection changes.
            lstvMenu.SelectedItem = null;
        }
    }
}
