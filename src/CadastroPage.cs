/*
 * Shows a static page telling customers to register on the website and listing the documents
 * required from individuals and companies before their registration is permanently approved.
 * Everything is built once in the constructor as three centred labels in a vertical stack. The
 * hardware back button is overridden to make a fresh MainPage the Detail instead of popping this page.
 */
using System;

using Xamarin.Forms;

namespace VelriTor
{
    public class CadastroPage : ContentPage
    {
        private StackLayout stackPrincipal;
        public CadastroPage()
        {
            stackPrincipal = new StackLayout { Orientation = StackOrientation.Vertical };

            // bodyText is assembled by appending paragraphs, each followed by two platform newlines
            // so the label shows a blank line between them. The last item ends with a tab and a
            // single newline instead.
            string bodyText = "Faça seu cadastro e envie os documentos necessários para aprovação através de nosso web site." + System.Environment.NewLine + System.Environment.NewLine;
            bodyText = bodyText + "A liberação definitiva e permanente de seu cadastro para participação nos leilões, somente será efetivada após o envio dos documentos abaixo:" + System.Environment.NewLine + System.Environment.NewLine;
            bodyText = bodyText + "- (Pessoa Fisica: RG, CPF ou CNH e comprovante de residência atual)." + System.Environment.NewLine + System.Environment.NewLine;
            bodyText = bodyText + "- (Pessoa Juridica: CNPJ, contrato social e ultima alteração, RG, CPF ou CNH dos sócios e comprovante de residência).\t" + System.Environment.NewLine;

            var titleLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = "Cadastre-se em nosso site!",
                Margin = new Thickness(0, 10, 0, 10)
            };

            // Smaller font than the heading, with a larger bottom margin, setting the document
            // list apart from the footer line.
            var bodyLabel = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = bodyText,
                Margin = new Thickness(0, 10, 0, 20)
            };

            var footerLabel = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "www.auctions.example",
                Margin = new Thickness(0, 10, 0, 10)
            };

            stackPrincipal.Children.Add(titleLabel);
            stackPrincipal.Children.Add(bodyLabel);
            stackPrincipal.Children.Add(footerLabel);

            Content = stackPrincipal;
        }

        protected override bool OnBackButtonPressed()
        {
            // Goes back to a new home as the Detail, as the menu's Home does, so the stack doesn't grow.
            ((MasterDetailPage)Application.Current.MainPage).Detail = new NavigationPage(new MainPage());
            // Returning true tells Xamarin.Forms the press was handled, which suppresses the
            // default back navigation.
            return true;
        }
    }
}
