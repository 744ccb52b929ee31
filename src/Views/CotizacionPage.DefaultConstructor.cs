/*
 * Gives this Xamarin.Forms page a parameterless constructor.
 */
using Xamarin.Forms;

namespace VelvoTec.Views
{
    public partial class CotizacionPage : ContentPage
    {
        public CotizacionPage()
        {
            // Builds the page's declared controls before anything uses them.
            InitializeComponent();
        }
    }
}
