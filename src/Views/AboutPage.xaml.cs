/*
 * Sets up an about screen without a navigation bar, shows the current year in a label, and adds
 * tap handlers that open a web view page modally or a mail link.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // InitializeComponent must run before the named elements below are touched, because it
            // creates them from the XAML.
            InitializeComponent();           

            MainText.Text = $"{DateTime.Now.Year} ©LorvoMex";

            FenrelorLogo.GestureRecognizers.Add(new TapGestureRecognizer(async (view) =>
            {
                await Navigation.PushModalAsync(new WebViewPage());
            }));

            Soporte.GestureRecognizers.Add(new TapGestureRecognizer(async (view) =>
            {
                Device.OpenUri(new Uri("mailto:info@support.example"));
            }));
        }
    }
}
