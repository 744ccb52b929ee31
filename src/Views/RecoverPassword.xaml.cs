/*
 * Serves as a modal page that hides its navigation bar and binds to a view model it creates
 * itself. It closes itself by popping the modal stack, either when the view model reports a change
 * named "Close" or when any of its three button handlers runs.
 */
using System;
using System.ComponentModel;
using VelvoTec.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecoverPassword : ContentPage
    {
        private RecoverPasswordViewModel _vm;

        public RecoverPassword()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new RecoverPasswordViewModel();
            _vm.PropertyChanged += _vm_PropertyChanged;
            BindingContext = _vm;
        }

        private async void _vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the "Close" notification dismisses the page, and every other property change is
            // ignored.
            if (e.PropertyName == "Close")
            {
                await Navigation.PopModalAsync();
            }
        }

        private async void CancelarButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void GradientButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void GradientButton_Clicked_1(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
