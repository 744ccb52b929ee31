/*
 * Hosts the password change form and goes back from the page once its view model sets Close to
 * true.
 */
using System.ComponentModel;
using VelvoTec.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        private readonly ChangePasswordViewModel _vm;

        public ChangePasswordPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new ChangePasswordViewModel();
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;
        }

        private async void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both checks are needed, so that a change of Close to false leaves the page open.
            if (e.PropertyName == nameof(_vm.Close) && _vm.Close)
                await Navigation.PopAsync();
        }
    }
}
