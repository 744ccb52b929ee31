/*
 * Loads a Solicitud through SolicitudesModel, exposes it with a comma-joined list of its category
 * names, and lets the user accept or reject it. Buscar fetches the request and updates the
 * bindable properties on the main thread. AceptarRechazarSolicitud posts the chosen status (185
 * from AceptarCommand, 186 from RechazarCommand), raises Aceptado or Rechazado for three seconds,
 * then calls Buscar again to refresh. IsLoading is shared by both methods and also acts as the
 * guard that stops Buscar from fetching while another load or post is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvoTec.Entities;
using VelvoTec.Helpers;
using VelvoTec.Models;
using VelvoTec.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Reflection;
using Plugin.Multilingual;
using System.Resources;
using System.Globalization;

namespace VelvoTec.ViewModel
{
    public class SolicitudesViewModel : HomieViewModelBase
    {
        private Solicitud _solicitud;
        public Solicitud Solicitud
        {
            get
            {
                return _solicitud;
            }
            set
            {
                _solicitud = value;
                RaisePropertyChanged("Solicitud");
            }
        }

        private string _categoriaslist;
        public string CategoriasList
        {
            get
            {
                return _categoriaslist;
            }
            set
            {
                _categoriaslist = value;
                RaisePropertyChanged("CategoriasList");
            }
        }

        private bool _existeSolicitud;
        public bool ExisteSolicitud
        {
            get
            {
                return _existeSolicitud;
            }
            set
            {
                _existeSolicitud = value;
                RaisePropertyChanged("ExisteSolicitud");
            }
        }

        private bool _aceptado;
        public bool Aceptado
        {
            get
            {
                return _aceptado;
            }
            set
            {
                _aceptado = value;
                RaisePropertyChanged("Aceptado");
            }
        }

        private bool _rechazado;
        public bool Rechazado
        {
            get
            {
                return _rechazado;
            }
            set
            {
                _rechazado = value;
                RaisePropertyChanged("Rechazado");
            }
        }

        /// <summary>
        /// Starts with no request shown and an empty Solicitud, so bindings have an object before
        /// the first Buscar completes.
        /// </summary>
        public SolicitudesViewModel()
        {
            Aceptado = false;
            Rechazado = false;
            ExisteSolicitud = false;
            Solicitud = new Solicitud();
        }

        public async Task Buscar()
        {
            ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources",
                typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

            // A call made while IsLoading is true returns at once without fetching, so a running
            // post or an earlier Buscar blocks new loads.
            if (!IsLoading)
            {
                IsLoading = true;
                SolicitudesModel model = new SolicitudesModel();
                var res = await model.GetAsync();

                // Property updates run on the main thread. IsLoading is cleared only inside this
                // callback, so the guard stays closed until the view model has been updated.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Both branches set ExisteSolicitud false, so any error, including the
                    // "NingunaSolicitud" text, shows as no request.
                    if (res.Error)
                    {
                        if(res.ErrorDescription == resmgr.GetString("NingunaSolicitud", ci))
                        {
                            ExisteSolicitud = false;
                        }
                        else
                        {
                            ExisteSolicitud = false;
                        }
                    }
                    else
                    {
                        ExisteSolicitud = true;
                        // Categories are ordered by IdCategoriaPadre before their names are
                        // joined. For example, A with parent 2 and B with parent 1 give
                        // CategoriasList "B, A"; a null category list gives an empty string.
                        if (res.Result != null && res.Result.Categorias != null)
                            res.Result.Categorias = res.Result.Categorias.OrderBy(x => x.IdCategoriaPadre).ToList();

                        Solicitud = res.Result;
                        if (Solicitud.Categorias != null)
                        {
                            List<string> categoria = new List<string>();
                            foreach (var cat in Solicitud.Categorias)
                            {
                                categoria.Add(cat.Nombre);
                            }
                            string listStringCat = string.Join(", ", categoria);
                            CategoriasList = listStringCat;
                        }
                        else
                            CategoriasList = "";
                    }

                    IsLoading = false;
                });
            }
        }

        public async Task AceptarRechazarSolicitud(int estatus)
        {
            ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources",
                typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

            // Set before posting, so any Buscar started meanwhile skips its fetch.
            IsLoading = true;
            SolicitudesModel model = new SolicitudesModel();
            RootObject<int> result = await model.PostAsync(Solicitud.IdServicio, estatus);

            if (result.Error)
            {
                if(result.ErrorDescription.ToLower() == resmgr.GetString("ServicioYaAceptado", ci))
                {
                    Buscar();
                }
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                    result.ErrorDescription, resmgr.GetString("Ok", ci));
                // IsLoading must be cleared before this awaited Buscar, or its guard would skip
                // the refresh.
                IsLoading = false;
                await Buscar();
            }
            else
            {
                // Cleared before the three-second banner so the closing Buscar call can fetch.
                // That call is not awaited, so this method returns once the fetch has started.
                IsLoading = false;
                // On acceptance, Aceptado shows for three seconds, then "SolicitudAceptada" is
                // sent with this view model and the accepted IdServicio.
                if (estatus == 185) //Solicitud aceptada
                {
                    Aceptado = true;
                    await Task.Delay(3000);
                    Aceptado = false;
                    MessagingCenter.Send<SolicitudesViewModel, long>(this, "SolicitudAceptada", Solicitud.IdServicio);
                }
                else
                {
                    Rechazado = true;
                    await Task.Delay(3000);
                    Rechazado = false;
                }
                Buscar();
            }
        }

        /// <summary>
        /// Asks for confirmation with localized Si and No buttons and posts status 185 only when
        /// the user confirms.
        /// </summary>
        public RelayCommand AceptarCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources",
                        typeof(TranslateExtension).GetTypeInfo().Assembly);
                    CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
                    bool action = await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Confirmar", ci),
                        resmgr.GetString("AceptarSolicitud", ci), resmgr.GetString("Si", ci), resmgr.GetString("No", ci));

                    if (action)
                    {
                        await AceptarRechazarSolicitud(185);
                    }
                });
            }
        }

        /// <summary>
        /// Same confirmation flow as AceptarCommand, posting status 186.
        /// </summary>
        public RelayCommand RechazarCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources",
                        typeof(TranslateExtension).GetTypeInfo().Assembly);
                    CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
                    bool action = await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Confirmar", ci),
                        resmgr.GetString("RechazarSolicitud", ci), resmgr.GetString("Si", ci), resmgr.GetString("No", ci));

                    if (action) await AceptarRechazarSolicitud(186);
                });
            }
        }
    }
}
