/*
 * Builds a list cell for one lot from bindings on the cell's binding context: a bold "Lote: "
 * caption followed by LoteNumero, a tall ImagemSource picture, the Descricao text, and a row of
 * two captioned values, ValorInicial and ValorIncremento. The constructor creates each control
 * once and adds it to stackPrincipal in top-to-bottom order, then hands that tree to the cell as
 * its view. Descricao feeds two controls: an embedded web view that renders it as HTML, and a
 * grey, centered label below it that shows the same value as plain text.
 */
using Xamarin.Forms;

namespace VelriTor.Cells
{
    public class LoteCell : ViewCell
    {
        StackLayout stackPrincipal, stackLote, stackImagem, stackDescricao, stackValores, stackColuna1, 
                    stackColuna2;
        Label lbNumeroLote, lbDescricao;
        Image imgLote;

        public LoteCell ()
        {
            
            stackPrincipal = new StackLayout() {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Margin = new Thickness(0,0,0, 20)
            };

            // Static caption; the bound number label placed after it in the horizontal stack
            // completes the heading, for example "Lote: " then 12.
            Label lbLote = new Label() {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                Text = "Lote: "
            };

            lbNumeroLote = new Label() {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };

            lbNumeroLote.SetBinding(Label.TextProperty, "LoteNumero");          

            // Padding is 4 left and right and 6 top and bottom; the negative bottom margin of 6
            // pulls the next element up by 6 units, tightening the gap under the heading.
            stackLote = new StackLayout() {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(4,6,4,6),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0,0,0,-6)
            };
            

            stackLote.Children.Add(lbLote);
            stackLote.Children.Add(lbNumeroLote);           

            stackPrincipal.Children.Add(stackLote);        

            // The 270-unit height request sets the picture's height within the cell.
            imgLote = new Image() {                
                HeightRequest = 270
            };

            imgLote.SetBinding(Image.SourceProperty, "ImagemSource");            

            stackImagem = new StackLayout() {                
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            stackPrincipal.Children.Add(imgLote);

			lbDescricao = new Label() {
                TextColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Center,
                HeightRequest = 50
            };

            lbDescricao.SetBinding(Label.TextProperty, "Descricao");

            var wvDescricao = new WebView
            {
                HeightRequest = 70
            };

            // Binding the Html property makes the web view treat Descricao as markup, and the
            // 70-unit height request limits the area it is drawn in.
            var wvSource = new HtmlWebViewSource();
            wvSource.SetBinding(HtmlWebViewSource.HtmlProperty, "Descricao");
            wvDescricao.Source = wvSource;

            stackPrincipal.Children.Add(wvDescricao);

            stackDescricao = new StackLayout() {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            stackDescricao.Children.Add(lbDescricao);
            stackPrincipal.Children.Add(stackDescricao);

            Label lbLanceInicial = new Label()
            {
                Text = "Lance Inicial: "
            };

            Label lbValorInicial = new Label() {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center
            };


            lbValorInicial.SetBinding(Label.TextProperty, "ValorInicial");

            // Two fixed 160-wide columns sit side by side, so the values row requests 320 plus 8
            // units of padding, 328 in total, whatever the screen width.
            stackColuna1 = new StackLayout() {
                WidthRequest = 160
            };

            stackColuna1.Children.Add(lbLanceInicial);
            stackColuna1.Children.Add(lbValorInicial);


            Label lbIncrementoMinimo = new Label() {
                Text = "Incremento Mínimo: "                
            };           

            Label lbValorIncremento = new Label() {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center
            };

            lbValorIncremento.SetBinding(Label.TextProperty, "ValorIncremento");

            stackColuna2 = new StackLayout() {
                WidthRequest = 160
            };

            stackColuna2.Children.Add(lbIncrementoMinimo);
            stackColuna2.Children.Add(lbValorIncremento);            

            stackValores = new StackLayout() {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(4,4,4,4)
            };

            stackValores.Children.Add(stackColuna1);
            stackValores.Children.Add(stackColuna2);   

            stackPrincipal.Children.Add(stackValores);

            this.View = stackPrincipal;
        }             
    }
}
