using Xamarin.Forms;

namespace VelvoTec.Views.Shared
{
    /// <summary>
    /// The cell of the app's card lists.
    /// </summary>
    public class MyViewCell : ViewCell
    {
    }
}
