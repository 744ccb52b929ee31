/*
 * Shows a page without a navigation bar whose loading indicator appears while the web view
 * navigates and hides once navigation completes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : ContentPage
	{
		public WebViewPage ()
		{
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent ();

            // Handlers are attached only after InitializeComponent, which assigns WebViewView and
            // Loading from the XAML; before it they are null.
            WebViewView.Navigating += delegate (object sender, WebNavigatingEventArgs e)
            {
                Loading.IsVisible = true;

            };
            WebViewView.Navigated += delegate (object sender, WebNavigatedEventArgs e)
            {
                Loading.IsVisible = false;
            };
        }
    }
}
