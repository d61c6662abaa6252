/*
 * List cell showing a location pin icon beside two stacked labels bound to NomeLocal and Telefone,
 * so any bound item with those property names fills it; the horizontal outer stack holds the icon
 * column and then the text column.
 */
using Xamarin.Forms;

namespace VelriTor.Cells
{
    public class EnderecoCell : ViewCell
    {
        StackLayout stackPrincipal;
        StackLayout stackColunaIcone;
        StackLayout stackColunaPatio;

        public EnderecoCell()
        {
            // The bottom margin of 10 separates consecutive cells, and the padding of 6 keeps the
            // content off the cell edges.
            stackPrincipal = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(0, 0, 0, 10),
                                               Padding = new Thickness(6, 6, 6, 6)};
            stackColunaIcone = new StackLayout();
            // The fixed width request keeps the text column starting at the same offset in every
            // row.
            var icone = new Image { Source = "pinMapa.png", WidthRequest = 50 };
            stackColunaIcone.Children.Add(icone);

            stackColunaPatio = new StackLayout();
            var labelPatio = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) };
            labelPatio.SetBinding(Label.TextProperty, "NomeLocal");
            stackColunaPatio.Children.Add(labelPatio);

            var labelTelefone = new Label();
            labelTelefone.SetBinding(Label.TextProperty, "Telefone");
            stackColunaPatio.Children.Add(labelTelefone);

            stackPrincipal.Children.Add(stackColunaIcone);
            stackPrincipal.Children.Add(stackColunaPatio);

            this.View = stackPrincipal;
        }
    }
}
