using VelvoTec.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CotizacionPage : ContentPage
    {
        public CotizacionPage()
        {
            // Builds the page from its compiled XAML; named elements are null before this call.
            InitializeComponent();
        }
    }
}
