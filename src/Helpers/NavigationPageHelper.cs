using Xamarin.Forms;

namespace VelvoTec.Helpers
{
    public static class NavigationPageHelper
    {
        /// <summary>
        /// Wraps a page in a NavigationPage with the app's bar colours.
        /// </summary>
        public static NavigationPage Create(Page page)
        {
            var navigationPage = new NavigationPage(page)
            {
                BarTextColor = Color.White
            };
            navigationPage.SetDynamicResource(NavigationPage.BarBackgroundColorProperty, "BorderTextColor");
            return navigationPage;
        }
    }
}
