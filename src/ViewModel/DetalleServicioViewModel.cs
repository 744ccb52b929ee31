/*
 * The constructor stores the id and starts Buscar without awaiting it; Buscar loads the service,
 * then its tariff, and builds the three charge rows that Recibos shows, each a Materiales used
 * only for its text and amount.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using VelvoTec.Entities;
using VelvoTec.Helpers;
using VelvoTec.Models;
using Plugin.Multilingual;
using Xamarin.Forms;

namespace VelvoTec.ViewModel
{
    /// <summary>
    /// A finished service: its data, its materials and photos, and its charges: the tariff, the
    /// materials and their total.
    /// </summary>
    class DetalleServicioViewModel : HomieViewModelBase
    {
        private readonly ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
        private readonly CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
        private Servicio _servicio;
        /// <summary>
        /// Starts empty so the list binding has something before Buscar finishes.
        /// </summary>
        private List<Materiales> _recibos = new List<Materiales>();

        public Servicio Servicio
        {
            get => _servicio;
            set
            {
                _servicio = value;
                RaisePropertyChanged(nameof(Servicio));
            }
        }

        public List<Materiales> Recibos
        {
            get => _recibos;
            set
            {
                _recibos = value;
                RaisePropertyChanged(nameof(Recibos));
            }
        }

        public DetalleServicioViewModel(long idServicio)
        {
            Servicio = new Servicio { IdServicio = idServicio };
            Buscar();
        }

        public async Task Buscar()
        {
            IsLoading = true;
            var servicio = await new ServiciosModel().GetByIdAsync(Servicio.IdServicio);
            // The tariff is fetched only if the service loaded; otherwise tarifa stays null.
            var tarifa = servicio.Error ? null : await new TarifasModel().GetAsync(Servicio.IdServicio);
            IsLoading = false;
            // When servicio.Error is true, || stops before tarifa.Error, so the null tarifa is
            // never read; the alert shows whichever call failed.
            if (servicio.Error || tarifa.Error)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                    servicio.Error ? servicio.ErrorDescription : tarifa.ErrorDescription, resmgr.GetString("Ok", ci));
                return;
            }

            // Replaces the placeholder that held only the id.
            Servicio = servicio.Result;
            // A null materials list counts as zero.
            decimal totalMateriales = (Servicio.Materiales ?? new List<Materiales>()).Sum(x => x.Importe);
            // Example: tariff 300 and materials 120 and 80 give rows 300, 200 and a total of 500.
            Recibos = new List<Materiales>
            {
                new Materiales { Descripcion = resmgr.GetString("TarifaProveedor", ci), Importe = tarifa.Result.Monto },
                new Materiales { Descripcion = resmgr.GetString("Materiales", ci), Importe = totalMateriales },
                new Materiales { Descripcion = resmgr.GetString("Total", ci), Importe = tarifa.Result.Monto + totalMateriales }
            };
        }
    }
}
