/*
 * Full-screen page that shows the image at the given link on black, under a header whose arrow
 * pops the page.
 */
using VelvoTec.Views.Common;
using Xamarin.Forms;

namespace VelvoTec.Views
{
    /// <summary>
    /// Shows one photo at full size; the header arrow goes back.
    /// </summary>
    public class ImagenPage : ContentPage
    {
        public ImagenPage(string link)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.Black;
            // The image fills the height left under the header and keeps its aspect ratio, with
            // black around it.
            Content = new StackLayout
            {
                Children =
                {
                    new MainLabelNavigation { IsVisibleMenu = false },
                    new Image { Source = link, Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.FillAndExpand }
                }
            };
        }
    }
}
