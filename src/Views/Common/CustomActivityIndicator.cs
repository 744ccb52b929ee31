using Xamarin.Forms;

namespace VelvoTec.Views.Common
{
    /// <summary>
    /// Covers the page with a running indicator while it is visible.
    /// </summary>
    public class CustomActivityIndicator : ContentView
    {
        public CustomActivityIndicator()
        {
            SetDynamicResource(BackgroundColorProperty, "TranslucidBlack");
            Content = new ActivityIndicator
            {
                IsRunning = true,
                Color = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
