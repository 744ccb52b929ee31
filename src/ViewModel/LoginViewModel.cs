/*
 * Drives a login screen: it checks the entered credentials, authenticates them through LoginModel,
 * and tells the bound view to close through the Close property. The constructor may start a login
 * by itself from values kept in Settings, so the view model can finish without any user input.
 * Each command builds its own ResourceManager and reads the current culture from CrossMultilingual
 * to localize its alerts. IsLoading is raised around the work so the view can show progress.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;
using GalaSoft.MvvmLight.Command;
using VelvoTec.Entities;
using VelvoTec.Entities.Parameters;
using VelvoTec.Helpers;
using VelvoTec.Models;
using Plugin.Multilingual;
using Xamarin.Forms;

namespace VelvoTec.ViewModel
{
    class LoginViewModel : HomieViewModelBase
    {
        #region Private Vars

        private bool _close;
        private string _login;
        private string _password;

        #endregion

        #region Public Props

        /// <summary>
        /// Setting Close to true is how this class signals that login or registration is done. The
        /// change notification lets the bound view react.
        /// </summary>
        public bool Close
        {
            get => _close;
            set
            {
                _close = value;
                RaisePropertyChanged(() => Close);
            }
        }
        public string MainText { get; set; }
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }
        public string Login
        {
            get => _login;
            set
            {
                _login = value;
                RaisePropertyChanged(() => Login);
            }
        }

        /// <summary>
        /// When Settings.Confirmado is set and either a stored token or a stored user is non-blank,
        /// the stored credentials are loaded and login runs at once. Both of those branches do the
        /// same work. When the account is not confirmed, only the user name is prefilled.
        /// </summary>
        public LoginViewModel()
        {
            if (IsInDesignMode)
                return;
            else
            {
                if (Settings.Confirmado)
                {
                    if (!string.IsNullOrWhiteSpace(VelvoTec.Helpers.Settings.Token))
                    {
                        Login = Settings.User;
                        Password = Settings.Password;
                        IngresarCommand.Execute(null);
                    }
                    else if (!string.IsNullOrWhiteSpace(VelvoTec.Helpers.Settings.User))
                    {
                        Login = Settings.User;
                        Password = Settings.Password;
                        IngresarCommand.Execute(null);
                    }

                }
                    
                else
                    Login = Settings.User;
            }
            
        }
        #endregion

        #region Metodos

        /// <summary>
        /// Expression-bodied, so each read creates a new RelayCommand. The constructor's Execute
        /// call builds one and runs it without awaiting it. The user name is checked before the
        /// password, so only the first missing field is reported.
        /// </summary>
        public RelayCommand IngresarCommand => new RelayCommand(async () =>
        {
            ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
            IsLoading = true;
            if (string.IsNullOrWhiteSpace(Login))
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("ErrorIngresarUsuario", ci), resmgr.GetString("Ok", ci));
                IsLoading = false;
            }
            else if (string.IsNullOrWhiteSpace(Password))
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("ErrorContrasena", ci), resmgr.GetString("Ok", ci));
                IsLoading = false;
            }
            else
            {
                LoginModel rest = new LoginModel();
                var result = await rest.AutenticarUsuarioAsync(Login, Password);
                if (result.Error)
                {
                    // The server's error text is shown as it is, with a fixed title and button
                    // rather than localized ones.
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                    IsLoading = false;
                }
                else
                {
                    IsLoading = false;
                    // Marking the account confirmed makes the next construction of this view model
                    // log in automatically.
                    Settings.Confirmado = true;
                    Settings.PedidosUrgentes = false;
                    Close = true;
                }
            }
        });

        /// <summary>
        /// Clears the stored user and password and closes the view. Confirmado is left unchanged.
        /// </summary>
        public RelayCommand RegistrarseCommand => new RelayCommand(() =>
        {
            Settings.User = "";
            Settings.Password = "";
            Close = true;
        });

        /// <summary>
        /// Only a "Si" answer continues. The current Password field value is what gets posted to
        /// ChangePasswordModel.
        /// </summary>
        public RelayCommand RestablecerCommand => new RelayCommand(async () =>
        {
            ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
            bool response = await Application.Current.MainPage.DisplayAlert("LorvoMex", resmgr.GetString("ConfirmarEnvioContrasena", ci), resmgr.GetString("Si", ci), resmgr.GetString("No", ci));
            if (response)
            {
                IsLoading = true;
                ChangePasswordModel rest = new ChangePasswordModel();
                var result = await rest.PostAsync(Password);
                if (result.Error)
                {
                    // IsLoading is cleared before the error alert, and the return skips the
                    // success alert.
                    IsLoading = false;
                    await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("ErrorEnviarContrasena", ci), resmgr.GetString("Ok", ci));
                    return;
                }
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Correcto", ci), resmgr.GetString("ContrasenaEnviada", ci),resmgr.GetString("Ok", ci));
                IsLoading = false;
            }
        });
        #endregion
    }
}
