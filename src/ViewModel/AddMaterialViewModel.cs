/*
 * One page's view model for a single quote material: the constructor picks new or edit mode, the
 * commands call MaterialesModel and, on success, send the message and set Close; failures only
 * show an alert and leave the page open.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using GalaSoft.MvvmLight.Command;
using VelvoTec.Entities;
using VelvoTec.Helpers;
using VelvoTec.Models;
using Plugin.Multilingual;
using Xamarin.Forms;

namespace VelvoTec.ViewModel
{
    /// <summary>
    /// A new material of a service's quote, or one being edited; saving or deleting it tells the
    /// quote with "MaterialAdded" and closes the page.
    /// </summary>
    class AddMaterialViewModel : HomieViewModelBase
    {
        private readonly ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
        /// <summary>
        /// The culture is captured once when the view model is built; the alert texts use it even
        /// if the app's language changes later.
        /// </summary>
        private readonly CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
        private Materiales _material;
        private bool _close;

        public Materiales Material
        {
            get => _material;
            set
            {
                _material = value;
                RaisePropertyChanged(nameof(Material));
            }
        }

        public bool Close
        {
            get => _close;
            set
            {
                _close = value;
                RaisePropertyChanged(nameof(Close));
            }
        }

        public AddMaterialViewModel(long idServicio)
        {
            // A new material starts with IdServicioMaterial 0, so saving adds it, and Editable
            // true so it shows in black.
            Material = new Materiales { IdServicio = idServicio, Editable = true };
        }

        public AddMaterialViewModel(Materiales material)
        {
            // The given instance is bound itself, not a copy, so edits change that object before
            // any save.
            Material = material;
        }

        /// <summary>
        /// Each read of the property makes a new command; IsLoading is set around the call so the
        /// inputs are disabled while it runs.
        /// </summary>
        public RelayCommand GuardarCommand => new RelayCommand(async () =>
        {
            IsLoading = true;
            var result = await new MaterialesModel().PostAsync(Material);
            IsLoading = false;
            if (result.Error)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), result.ErrorDescription, resmgr.GetString("Ok", ci));
                return;
            }
            await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Correcto", ci), resmgr.GetString("GuardadoExitoso", ci), resmgr.GetString("Ok", ci));
            MessagingCenter.Send(this, "MaterialAdded", true);
            Close = true;
        });

        /// <summary>
        /// Asks first; answering No returns before any call.
        /// </summary>
        public RelayCommand EliminarCommand => new RelayCommand(async () =>
        {
            bool answer = await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Confirmacion", ci),
                resmgr.GetString("ConfirmarEliminarMaterial", ci), resmgr.GetString("Si", ci), resmgr.GetString("No", ci));
            if (!answer)
                return;

            IsLoading = true;
            var result = await new MaterialesModel().DeleteAsync(Material.IdServicioMaterial);
            IsLoading = false;
            if (result.Error)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), result.ErrorDescription, resmgr.GetString("Ok", ci));
                return;
            }
            await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Correcto", ci), resmgr.GetString("MaterialEliminado", ci), resmgr.GetString("Ok", ci));
            // Deleting sends the same "MaterialAdded" message as saving, so the quote reacts to
            // both the same way.
            MessagingCenter.Send(this, "MaterialAdded", true);
            Close = true;
        });
    }
}
