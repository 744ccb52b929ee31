/*
 * View model for a quote screen tied to one service id. Construction starts a chained load: the
 * rate comes first, then the materials list, and each material's amount is summed with the rate's
 * amount into two currency strings. Deleting a material reloads the list, and sending the quote
 * asks for confirmation, then broadcasts a message and sets Close. A shared IsLoading flag both
 * drives the busy state and blocks a materials reload while another call is running, so that
 * reload is always started only after the flag is cleared.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvoTec.Entities;
using VelvoTec.Helpers;
using VelvoTec.Models;
using Plugin.Multilingual;
using Xamarin.Forms;

namespace VelvoTec.ViewModel
{
    class CotizacionViewModel: HomieViewModelBase
    {
        private Tarifas _tarifa;
        private ObservableCollection<Materiales> _materiales;
        private string _totalMaterialesString;
        private string _totalCotizacionString;
        private bool _close;

        /// <summary>
        /// Looks up localized dialog strings from the app resources, using the culture read once
        /// when the view model is built.
        /// </summary>
        private ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
        private System.Globalization.CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
        public Tarifas Tarifa
        {
            get
            {
                return  _tarifa;
            }
            set
            {
                _tarifa = value;
                RaisePropertyChanged(nameof(Tarifa));
            }
        }

        public ObservableCollection<Materiales> Materiales
        {
            get
            {
                return _materiales;
            }
            set
            {
                _materiales = value;
                RaisePropertyChanged(nameof(Materiales));
            }
        }
        public string TotalMaterialesString
        {
            get
            {
                return _totalMaterialesString;
            }
            set
            {
                _totalMaterialesString = value;
                RaisePropertyChanged(nameof(TotalMaterialesString));
            }
        }
        public string TotalCotizacionString
        {
            get
            {
                return _totalCotizacionString;
            }
            set
            {
                _totalCotizacionString = value;
                RaisePropertyChanged(nameof(TotalCotizacionString));
            }
        }
        public long IdServicio { get; set; }
        public long IdCliente { get; set; }

        public bool Close
        {
            get
            {
                return _close;
            }
            set
            {
                _close = value;
                RaisePropertyChanged(nameof(Close));
            }
        }

        public CotizacionViewModel(long idServicio)
        {
            Tarifa = new Tarifas();
            Materiales = new ObservableCollection<Materiales>();
            IdServicio = idServicio;

            // Not awaited, so the constructor returns before the rate and materials arrive and the
            // UI fills in through property change events.
            BuscarTarifa();
        }

        public async Task BuscarTarifa()
        {
            IsLoading = true;
            TarifasModel model = new TarifasModel();

            var response = await model.GetAsync(IdServicio);

            // The rest runs on the main thread because it shows alerts and updates bound
            // properties.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (response.Error)
                {
                    await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), response.ErrorDescription, resmgr.GetString("Ok", ci));
                }
                else
                {
                    Tarifa = response.Result;
                }
                IsLoading = false;
                // Called after IsLoading is reset, since BuscarMateriales returns at once while
                // the flag is set. Materials still load when the rate call failed, and the total
                // then uses whatever Tarifa held before, which at first is a fresh Tarifas.
                BuscarMateriales();
            });
        }
        public async Task BuscarMateriales()
        {
            // Skips the reload while any other call holds the flag, so overlapping requests don't
            // fill the list twice.
            if (IsLoading)
                return;

            IsLoading = true;
            // A new collection replaces the old one before the request, so stale items vanish and
            // the binding gets a change notice.
            Materiales = new ObservableCollection<Materiales>();
            MaterialesModel model = new MaterialesModel();

            var response = await model.GetAsync(IdServicio);

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (response.Error)
                {
                    await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), response.ErrorDescription, resmgr.GetString("Ok", ci));
                }
                else
                {
                    decimal totalMateriales = 0;
                    foreach (var material in response.Result)
                    {
                        Materiales.Add(material);
                        totalMateriales += material.Importe;
                    }
                    // Example: two materials with Importe 100 and 50 and a Monto of 200 give a
                    // materials total of 150 and a quote total of 350. The "C" format uses the
                    // thread's current culture, not ci.
                    decimal total = totalMateriales + Tarifa.Monto;
                    TotalMaterialesString = totalMateriales.ToString("C");
                    TotalCotizacionString = total.ToString("C");
                }
                IsLoading = false;
            });
        }

        public async Task EnviarCotizacion()
        {
            IsLoading = true;
            CotizacionModel model = new CotizacionModel();

            // This result is handled without switching to the main thread, unlike the load and
            // delete methods.
            var response = await model.PostAsync(IdServicio);

            if (response.Error)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), response.ErrorDescription, resmgr.GetString("Ok", ci));
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(null, resmgr.GetString("CotizacionEnviada", ci), resmgr.GetString("Ok", ci));
                // Other subscribers learn that the quote was sent, and Close = true lets the bound
                // view close itself.
                MessagingCenter.Send(this, "CotizacionEnviada", true);
                Close = true;
            }
            IsLoading = false;
        }

        /// <summary>
        /// The argument is the material's IdServicioMaterial, as passed from EliminarCommand.
        /// </summary>
        public async Task EliminarMaterial(long idMaterial)
        {
            IsLoading = true;
            MaterialesModel model = new MaterialesModel();

            var response = await model.DeleteAsync(idMaterial);

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (response.Error)
                {
                    await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), response.ErrorDescription, resmgr.GetString("Ok", ci));
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Correcto", ci), resmgr.GetString("MaterialEliminado", ci), resmgr.GetString("Ok", ci));
                }
                IsLoading = false;
                // The list is reloaded only after a successful delete, and only after IsLoading is
                // cleared so the guard in BuscarMateriales lets it through.
                if (!response.Error)
                {
                    BuscarMateriales();
                }
            });
        }
        public RelayCommand GuardarCommand
        {
            // The getter creates a new command each time it is read. The send runs only when the
            // user confirms, and it is not awaited.
            get => new RelayCommand
                (async () =>
                {
                    bool answer = await Application.Current.MainPage
                    .DisplayAlert(
                        resmgr.GetString("Confirmacion", ci),
                         resmgr.GetString("ConfirmacionEnviarCotizacion", ci),
                         resmgr.GetString("Si", ci), resmgr.GetString("No", ci));

                    if (answer)
                    {
                        EnviarCotizacion();
                    }
                }
                );
        }

        public RelayCommand<long> EliminarCommand
        {
            get => new RelayCommand<long>
                (async (long idServicioMaterial) =>
                {
                    // A linear search finds the first material with that id. Only editable
                    // materials can be deleted, and non-editable ones show the accepted-quote
                    // error. If no item matches, nothing happens.
                    foreach (var material in Materiales)
                    {
                        if (material.IdServicioMaterial == idServicioMaterial)
                        {
                            if (material.Editable)
                            {
                                await EliminarMaterial(idServicioMaterial);
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("ErrorEditarCotizacionAceptada", ci), resmgr.GetString("Ok", ci));
                            }
                            break;
                        }
                    }
                }
                );
        }
    }
}
