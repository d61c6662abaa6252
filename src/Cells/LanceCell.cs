/*
 * Renders one bid as a horizontal row of three micro-size labels bound to ValorLance, Apelido and
 * DataLance, each wrapped in a stack with a fixed width request of 100, 110 and 110 so the columns
 * line up across the rows of a list.
 */
using Xamarin.Forms;

namespace VelriTor.Cells
{
    public class LanceCell : ViewCell
    {
        public LanceCell()
        {
            var lanceDataView = new StackLayout { Orientation = StackOrientation.Horizontal };
            // The value is right-aligned inside its 100-wide column, so amounts of different
            // lengths line up on their last digit.
            var lanceValorLabel = new Label { HorizontalTextAlignment = TextAlignment.End,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) };
            lanceValorLabel.SetBinding(Label.TextProperty, "ValorLance");
            var lanceValorView = new StackLayout { WidthRequest = 100 };
            lanceValorView.Children.Add(lanceValorLabel);

            var apelidoLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) };
            apelidoLabel.SetBinding(Label.TextProperty, "Apelido");
            var apelidoView = new StackLayout { WidthRequest = 110 };
            apelidoView.Children.Add(apelidoLabel);

            var dataLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) };
            dataLabel.SetBinding(Label.TextProperty, "DataLance");
            var dataView = new StackLayout { WidthRequest = 110 };
            dataView.Children.Add(dataLabel);

            lanceDataView.Children.Add(lanceValorView);
            lanceDataView.Children.Add(apelidoView);
            lanceDataView.Children.Add(dataView);

            this.View = lanceDataView;
        }
    }
}
