using VelvoTec.ViewModels;
using InTheHand.Forms;
using InTheHand.Forms.ApplicationModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiciosPage : ContentPage
    {
    }
}
