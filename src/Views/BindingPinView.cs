using VelvoTec.Views.Shared;
using Xamarin.Forms;

namespace VelvoTec.Views
{
    /// <summary>
    /// The view drawn as the request's map pin.
    /// </summary>
    public class BindingPinView : ContentView
    {
        public BindingPinView()
        {
            var pin = new FontAwesomeIcon { Text = Icon.FACircle, FontSize = 30 };
            pin.SetDynamicResource(Label.TextColorProperty, "OrangeTextColor");
            Content = pin;
        }
    }
}
