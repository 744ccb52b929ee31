/*
 * Login screen code-behind that creates and binds its own view model, then turns that view model's
 * "Close" change notification into a LoginConfirmado event for the page's host. A tap handler
 * opens password recovery modally, wrapped by NavigationPageHelper.Create, unless a
 * RecoverPassword page is already present.
 */
using GalaSoft.MvvmLight;
using VelvoTec.Helpers;
using VelvoTec.ViewModel;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public event EventHandler LoginConfirmado;
        private LoginViewModel _vm;

        public LoginPage()
        {
            InitializeComponent();
            _vm = new LoginViewModel();
            _vm.PropertyChanged += _vm_PropertyChanged;
            BindingContext = _vm;
        }

        private void _vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "Close" acts as a signal from the view model; every other property notification is
            // ignored here.
            if (e.PropertyName == "Close")
            {
                OnLoginConfirmado();
            }
        }

        protected virtual void OnLoginConfirmado()
        {
            // With no subscribers the null-conditional call does nothing, so a confirmed login
            // goes unnoticed.
            LoginConfirmado?.Invoke(this, EventArgs.Empty);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Both stacks are checked by exact type so repeated taps do not open a second recovery
            // page.
            var existsin = Navigation.NavigationStack.Any(x => x.GetType() == typeof(RecoverPassword));
            var existsModal = Navigation.ModalStack.Any(x => x.GetType() == typeof(RecoverPassword));
            if (!existsin && !existsModal)
            {
                // The push is not awaited, so the handler returns before the modal appears.
                Navigation.PushModalAsync(NavigationPageHelper.Create(new RecoverPassword()));
            }
        }
    }
}
