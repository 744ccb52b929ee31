/*
 * Sends a password-recovery request for the address in Correo and tells the view to close once the
 * server accepts it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using VelvoTec.Helpers;
using VelvoTec.Models;
using System;
using System.Reflection;
using System.Resources;

using Xamarin.Forms;

namespace VelvoTec.ViewModel
{
    class RecoverPasswordViewModel : HomieViewModelBase
    {
        string _correo;


        public string Correo
        {
            get { return _correo; }
            set
            {
                _correo = value;
                RaisePropertyChanged("Correo");
            }
        }

        public RecoverPasswordViewModel()
        {

        }


        /// <summary>
        /// Each read builds a new command; the resource manager and culture are looked up on every
        /// run, so alerts use the culture current at that moment.
        /// </summary>
        public RelayCommand GuardarCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);

                    var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

                    // Empty or whitespace input is rejected before any request, and IsLoading is
                    // never set on that path.
                    if (String.IsNullOrWhiteSpace(Correo))
                    {
                        await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("ErrorIngresarCorreo", ci), resmgr.GetString("Ok", ci));
                        return;

                    }
                    IsLoading = true;


                    RecoverPasswordModel rest = new RecoverPasswordModel();

                    var result = await rest.PostAsync(Correo);

                    if (result.Error)
                    {
                        await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), result.ErrorDescription, resmgr.GetString("Ok", ci));


                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Correcto", ci), resmgr.GetString("CodigoCorreoExitoso", ci), resmgr.GetString("Ok", ci));

                        // "Close" names no property; it signals the view after the user dismisses
                        // the success alert.
                        RaisePropertyChanged("Close");
                    }


                    // Reset after both the error and success outcomes of the request.
                    IsLoading = false;
                });
            }
        }
    }
}
