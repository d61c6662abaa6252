/*
 * Sets MenuPage as the side menu and MainPage, wrapped in a NavigationPage, as content.
 */
using Xamarin.Forms;

namespace VelriTor
{
    public class HomePage : MasterDetailPage
    {
        public HomePage()
        {
            Title = "IxneTra Oficial";
            Master = new MenuPage();
            Detail = new NavigationPage(new MainPage());
        }
    }
}
