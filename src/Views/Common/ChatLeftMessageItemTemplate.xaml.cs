/*
 * Code-behind for a Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatLeftMessageItemTemplate : ContentView
	{
		public ChatLeftMessageItemTemplate ()
		{
			// Builds the XAML-defined child elements; named elements are unset until this runs.
			InitializeComponent ();
		}
	}
}
