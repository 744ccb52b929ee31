/*
 * Loads the provider's services from ServiciosModel into two bound collections, one for pending
 * and one for finished services, each filled by its own command or method. Both paths share
 * Buscar, which turns IsLoading on for the request and off after it, and turns a failed response
 * into an alert and a null result, so a failure leaves the collection already shown in place.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using VelvoTec.Entities;
using VelvoTec.Helpers;
using VelvoTec.Models;
using Plugin.Multilingual;
using Xamarin.Forms;

namespace VelvoTec.ViewModel
{
    /// <summary>
    /// The provider's upcoming and finished services.
    /// </summary>
    public class ServiciosViewModel : HomieViewModelBase
    {
        private readonly ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
        /// <summary>
        /// The culture is read once, when the view model is built, and the alert texts use it from
        /// then on.
        /// </summary>
        private readonly CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
        private ObservableCollection<Servicio> _servicios = new ObservableCollection<Servicio>();
        private ObservableCollection<Servicio> _finalizados = new ObservableCollection<Servicio>();

        public ObservableCollection<Servicio> Servicios
        {
            get => _servicios;
            set
            {
                // The bindings see a new collection being assigned, not changes to its items, so
                // each set raises its own change notice.
                _servicios = value;
                RaisePropertyChanged(nameof(Servicios));
            }
        }

        public ObservableCollection<Servicio> Finalizados
        {
            get => _finalizados;
            set
            {
                _finalizados = value;
                RaisePropertyChanged(nameof(Finalizados));
            }
        }

        public RelayCommand BuscarServiciosCommand => new RelayCommand(async () => await BuscarServicios());

        public RelayCommand BuscarFinalizadosCommand => new RelayCommand(async () => await BuscarFinalizados());

        public async Task BuscarServicios()
        {
            var servicios = await Buscar(false);
            if (servicios != null)
                Servicios = servicios;
        }

        public async Task BuscarFinalizados()
        {
            var finalizados = await Buscar(true);
            if (finalizados != null)
                Finalizados = finalizados;
        }

        /// <summary>
        /// The flag picks the list: false asks GetAsync for pending services, true for finished
        /// ones. On success the result is copied into a new collection for the caller to assign;
        /// null means the alert has already been shown.
        /// </summary>
        private async Task<ObservableCollection<Servicio>> Buscar(bool finalizados)
        {
            IsLoading = true;
            var response = await new ServiciosModel().GetAsync(finalizados);
            IsLoading = false;
            if (response.Error)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), response.ErrorDescription, resmgr.GetString("Ok", ci));
                return null;
            }
            return new ObservableCollection<Servicio>(response.Result);
        }
    }
}
