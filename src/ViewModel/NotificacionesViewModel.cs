/*
 * Loads notifications page by page, ten per request, into a bindable collection, and deletes
 * single notifications both on the server and in that list. Buscar fetches the page held in
 * Pagina, appends it and advances Pagina, so repeated calls walk forward through the pages, while
 * Pagina 0 restarts from an empty list. A successful load also clears the app badge, zeroes the
 * stored notification count and sends a "Notificaciones" message through MessagingCenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvoTec.Entities;
using VelvoTec.Models;
using Plugin.Badge;

namespace VelvoTec.ViewModel
{
    class NotificacionesViewModel : HomieViewModelBase
    {
        /// <summary>
        /// Zero-based index of the next page to request; Buscar advances it after each successful
        /// load.
        /// </summary>
        private int _pagina;
        public int TotalPages { get; set; }
        

        private System.Collections.ObjectModel.ObservableCollection<Entities.Notificaciones> _notificaciones;

        public System.Collections.ObjectModel.ObservableCollection<Entities.Notificaciones> Notificaciones
        {
            get { return _notificaciones; }
            set { _notificaciones = value; RaisePropertyChanged("Notificaciones"); }
        }


        public int Pagina
        {
            get { return _pagina; }
            set
            {
                _pagina = value;
                RaisePropertyChanged("Pagina");
            }
        }

        public NotificacionesViewModel()
        {
            Pagina = 0;
            TotalPages = 0;
            Notificaciones = new System.Collections.ObjectModel.ObservableCollection<Notificaciones>();

        }

       

        public async Task Buscar()
        {
            // Page 0 means a fresh search, so earlier results and the page count are dropped
            // before fetching.
            if (Pagina == 0)
            {
                TotalPages = 0;
                Notificaciones = new System.Collections.ObjectModel.ObservableCollection<Notificaciones>();


            }

            // While a load is running the call does nothing, which keeps two requests from
            // fetching the same page and advancing Pagina twice.
            if (!IsLoading)
            {
                IsLoading = true;

                NotificacionesModel model = new NotificacionesModel();

                var response = await model.GetListAsync(Pagina, 10);

                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    if (response.Error)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", response.ErrorDescription, "OK");
                    }
                    else
                    {
                        CrossBadge.Current.ClearBadge();
                        Helpers.Settings.Notificaciones = 0;
                        Xamarin.Forms.MessagingCenter.Send<App>((App)Xamarin.Forms.Application.Current, "Notificaciones");
                        foreach (var item in response.Result)
                        {
                            Notificaciones.Add(item);
                        }
                        TotalPages = response.TotalPages;
                        // For example, after page 0 is appended Pagina becomes 1, so the next
                        // Buscar call requests page 1 with the same size of 10.
                        Pagina++;
                    }





                    // IsLoading is cleared only after the UI-thread update has run, on both the
                    // error and success paths.
                    IsLoading = false;
                });
            }
        }

        public async Task Eliminar(long idNotificacion)
        {


            IsLoading = true;

            NotificacionesModel model = new NotificacionesModel();

            var result = await model.DeleteAsync(idNotificacion);

            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {

                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");

                }
                else
                {
                    // The local item is removed only after the server confirms; if no item has
                    // that id, FirstOrDefault yields null and nothing is removed.
                    Notificaciones.Remove(Notificaciones.FirstOrDefault(x => x.IdNotificacion == idNotificacion));
                }
                IsLoading = false;
            });



        }
        /// <summary>
        /// Each read builds a new command that resets to page 0 and an empty list, then loads the
        /// first page.
        /// </summary>
        public RelayCommand BuscarCommand => new RelayCommand(async () =>
        {
            Notificaciones = new System.Collections.ObjectModel.ObservableCollection<Notificaciones>();
            Pagina = 0;
            TotalPages = 0;
            await Buscar();
        });
        public RelayCommand<long> EliminarCommand
        {
            get
            {
                return new RelayCommand<long>(async (id) =>
                {

                    await Eliminar(id);


                });
            }
        }
    }
}
