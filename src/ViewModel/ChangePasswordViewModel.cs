using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;
using GalaSoft.MvvmLight.Command;
using VelvoTec.Helpers;
using VelvoTec.Models;
using Plugin.Multilingual;
using Xamarin.Forms;

namespace VelvoTec.ViewModel
{
    /// <summary>
    /// Backs a password-change form with two bound text fields, a command that checks and submits
    /// them, and a Close flag the view can watch.
    /// </summary>
    internal class ChangePasswordViewModel : HomieViewModelBase
    {
        private bool _close;
        string _password;
        string _confirmPassword;


        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
            }
        }
        public string ConfirmPassword
        {
            get
            {
                return _confirmPassword;
            }
            set
            {
                _confirmPassword = value;
                RaisePropertyChanged("ConfirmPassword");
            }
        }
        /// <summary>
        /// Set to true only after the server accepts the new password, so the view can use it as
        /// the signal to dismiss itself.
        /// </summary>
        public bool Close
        {
            get
            {
                return _close;
            }
            set
            {
                _close = value;
                RaisePropertyChanged("Close");
            }
        }
        public ChangePasswordViewModel()
        {

        }

        public RelayCommand IngresarCommand
        {
            // The getter builds a new RelayCommand on every read, and its async lambda keeps
            // running after Execute returns.
            get => new RelayCommand(
                 async () =>
                 {
                     // Messages come from the AppResources set in the assembly holding
                     // TranslateExtension, read in the plugin's current culture.
                     ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                     System.Globalization.CultureInfo ci = CrossMultilingual.Current
                     .CurrentCultureInfo;

                     // Checks stop at the first failure, so one alert shows per tap: blank
                     // password, then blank confirmation, then mismatch; "abc" against "abd" fails
                     // only the third.
                     if (string.IsNullOrWhiteSpace(Password))
                     {
                         await App.Current.MainPage.DisplayAlert("Error", resmgr.GetString("ValidacionPassword", ci), "OK");
                         return;
                     }
                     if (string.IsNullOrWhiteSpace(ConfirmPassword))
                     {
                         await App.Current.MainPage.DisplayAlert("Error", resmgr.GetString("ValidacionConfirmacionContrasena", ci), "OK");
                         return;
                     }
                     // The comparison is ordinal and case-sensitive, so "Abc" and "abc" differ.
                     if (Password != ConfirmPassword)
                     {
                         await App.Current.MainPage.DisplayAlert("Error", resmgr.GetString("ChangePasswordError", ci), "OK");
                         return;
                     }
                     IsLoading = true;
                     var rest = new ChangePasswordModel();
                     var result = await rest.PostAsync(Password);
                     if (result.Error)
                     {
                         // The server's error text is shown as returned, not localized.
                         await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                     }
                     else
                     {
                         await App.Current.MainPage.DisplayAlert(resmgr.GetString("Correcto", ci), resmgr.GetString("GuardadoExito", ci), "OK");
                         // The saved password changes only on success, so a failed change leaves
                         // the stored one as it was.
                         Settings.Password = Password;
                         Close = true;
                     }
                     IsLoading = false;
                 });
        }
    }
}
