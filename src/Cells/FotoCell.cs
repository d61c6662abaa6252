/*
 * Image subclass for photos; its constructor builds a local Image with AspectFit scaling.
 */
using Xamarin.Forms;

namespace VelriTor.Cells
{
    public class FotoCell : Image
    {
        public FotoCell()
        {
            var image = new Image { Aspect = Aspect.AspectFit };
        }
    }
}
