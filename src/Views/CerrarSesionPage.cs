using Xamarin.Forms;

namespace VelvoTec.Views
{
    /// <summary>
    /// Marks the profile menu's sign-out entry; the menu signs out instead of opening it.
    /// </summary>
    public class CerrarSesionPage : ContentPage
    {
    }
}
