/*
 * Builds a list cell whose content comes from bindings to the cell's binding context: DataLeilao
 * as a bold heading, then a row with the ImagemSource picture beside a column of Dia, TipoLeilao,
 * LocalLeilao and StatusLeilao, and finally a centered Descricao line. The constructor creates and
 * nests every control once, so the layout is fixed and only the bound values differ from item to
 * item. The stored layout fields are only assigned here.
 */
using Xamarin.Forms;

namespace VelriTor.Cells
{
    public class LeilaoCell : ViewCell
    {
        StackLayout stackPrincipal, stackTitulo, stackMeio, stackImagem, stackDia, stackDescricao;
        Image imgDestaque;

        public LeilaoCell ()
        {
            // Outer column that holds the title, the middle row and the description in the order
            // they are added; its 20-unit bottom margin leaves a gap under each cell's white
            // background.
            stackPrincipal = new StackLayout() {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 0, 0, 20),
                BackgroundColor = Color.White
            };

            // The image container, added first, sits on the left, and the text column, added
            // later, sits to its right.
            stackMeio = new StackLayout() {
                Orientation = StackOrientation.Horizontal
            };           

            Label lbData = new Label() {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };

            // Binding paths are property names on the binding context; if the context lacks one,
            // the label stays empty.
            lbData.SetBinding(Label.TextProperty, "DataLeilao");

            stackTitulo = new StackLayout() {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(4, 10, 4, 6),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            stackTitulo.Children.Add(lbData);
            stackPrincipal.Children.Add(stackTitulo);           

            imgDestaque = new Image() {                
                WidthRequest = 130,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };

            imgDestaque.SetBinding(Image.SourceProperty, "ImagemSource");

            // Requests 140 by 100, and 4 units of padding per side leave 132 by 92, which holds
            // the 130-wide image; AspectFit scales the picture to fit that space without cropping
            // it.
            stackImagem = new StackLayout() {                
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(4,4,4,4),
                WidthRequest = 140,
                HeightRequest = 100
            };

            stackImagem.Children.Add(imgDestaque);
            stackMeio.Children.Add(stackImagem);

            Label lbDia = new Label() {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            lbDia.SetBinding(Label.TextProperty, "Dia");

            Label lbTipoLeilao = new Label() {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            lbTipoLeilao.SetBinding(Label.TextProperty, "TipoLeilao");

            Label lbLocalLeilao = new Label() {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            lbLocalLeilao.SetBinding(Label.TextProperty, "LocalLeilao");   

            // The text is always this fixed green, whatever StatusLeilao holds.
            Label lbStatus = new Label() {
                TextColor = Color.FromRgb(0, 125, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };

            lbStatus.SetBinding(Label.TextProperty, "StatusLeilao");

            stackDia = new StackLayout() {
                Orientation = StackOrientation.Vertical
            };

            // Children are stacked top to bottom in the order added: day, type, place, status.
            stackDia.Children.Add(lbDia);
            stackDia.Children.Add(lbTipoLeilao);
            stackDia.Children.Add(lbLocalLeilao);
            stackDia.Children.Add(lbStatus);

            stackMeio.Children.Add(stackDia);
            
            stackPrincipal.Children.Add(stackMeio);

            Label lbDescricao = new Label() {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };

            lbDescricao.SetBinding(Label.TextProperty, "Descricao");

            // The bottom margin leaves 20 units of white below the description inside the cell,
            // before the outer stack's own gap.
            stackDescricao = new StackLayout() {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(4,6,4,6),
                Margin = new Thickness(0,0,0,20)
            };           

            stackDescricao.Children.Add(lbDescricao);            
            
            stackPrincipal.Children.Add(stackDescricao);        

            this.View = stackPrincipal;
        }             
    }
}
