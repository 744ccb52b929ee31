/*
 * The constructor starts BuscarServicio without awaiting it, which loads the service and builds
 * its map; TakePicture and TerminarServicioCommand then fill and post ServicioCreate, which is
 * kept apart from the displayed Servicio.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using VelvoTec.Entities;
using VelvoTec.Helpers;
using VelvoTec.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace VelvoTec.ViewModel
{
    /// <summary>
    /// Summary of a service before it is finished: its data, a map of its place, and the final
    /// photo and comments that finish it.
    /// </summary>
    class ResumenServicioViewModel : HomieViewModelBase
    {
        private readonly ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
        private readonly CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
        private Servicio _servicio;
        private ImageSource _image;
        private Map _map;
        private bool _close;

        public Servicio Servicio
        {
            get => _servicio;
            set
            {
                _servicio = value;
                RaisePropertyChanged(nameof(Servicio));
            }
        }

        /// <summary>
        /// What is sent to finish the service.
        /// </summary>
        public Servicio ServicioCreate { get; }

        public ImageSource Image
        {
            get => _image;
            set
            {
                _image = value;
                RaisePropertyChanged(nameof(Image));
            }
        }

        public Map Map
        {
            get => _map;
            set
            {
                _map = value;
                RaisePropertyChanged(nameof(Map));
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

        public ResumenServicioViewModel(long idServicio)
        {
            Servicio = new Servicio { IdServicio = idServicio };
            // ServicioCreate holds only the id plus what this page adds, so the finishing post
            // does not send back the loaded data; Servicio is replaced when the load ends and
            // would lose anything stored on it.
            ServicioCreate = new Servicio { IdServicio = idServicio };
            BuscarServicio();
        }

        public async Task BuscarServicio()
        {
            IsLoading = true;
            var response = await new ServiciosModel().GetByIdAsync(Servicio.IdServicio);
            IsLoading = false;
            if (response.Error)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), response.ErrorDescription, resmgr.GetString("Ok", ci));
                return;
            }
            Servicio = response.Result;
            // The pin and region use the loaded coordinates; a failed load returns first and
            // leaves Map null.
            var position = new Position(Servicio.Latitud, Servicio.Longitud);
            // Scrolling, zoom and rotation are off, so the map is a fixed view.
            var map = new Map { HasScrollEnabled = false, HasZoomEnabled = false, HasRotationEnabled = false };
            // An empty address labels the pin with "-".
            map.Pins.Add(new Pin { Type = PinType.Place, Label = string.IsNullOrEmpty(Servicio.Direccion) ? "-" : Servicio.Direccion, Position = position });
            // Centred on the place with a 50 metre radius, moved without animation.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMeters(50)), false);
            // Setting the property raises its change notice, so the bound view gets the new map.
            Map = map;
        }

        /// <summary>
        /// Takes the photo of the finished work with the camera.
        /// </summary>
        public async Task TakePicture()
        {
            // The plugin is initialized before its camera flags are read.
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("CamaraNoDisponible", ci), resmgr.GetString("Ok", ci));
                return;
            }

            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                SaveToAlbum = false,
                DefaultCamera = CameraDevice.Rear,
                CompressionQuality = 90,
                PhotoSize = PhotoSize.Small
            });
            // A cancelled capture gives null; any earlier photo is kept.
            if (file == null)
                return;

            byte[] fileBytes;
            // The photo is copied into a byte array once, so the post and the preview share the
            // same bytes.
            using (var memoryStream = new MemoryStream())
            {
                using (var fileStream = file.GetStream()) fileStream.CopyTo(memoryStream);
                fileBytes = memoryStream.ToArray();
            }
            ServicioCreate.FotoDocumentacionFinal = fileBytes;
            // The factory opens a new stream over the bytes each time it is called, so the image
            // can be loaded again after an earlier stream was read.
            Image = ImageSource.FromStream(() => new MemoryStream(fileBytes));
        }

        public RelayCommand TerminarServicioCommand => new RelayCommand(async () =>
        {
            // Only the photo is checked; empty comments are allowed.
            if (ServicioCreate.FotoDocumentacionFinal == null)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("ErrorFotoDocumentacionFinal", ci), resmgr.GetString("Ok", ci));
                return;
            }

            // IsLoading disables the inputs during the post; on error the alert shows and the page
            // stays open with the photo kept.
            IsLoading = true;
            var response = await new ServiciosModel().PostAsync(ServicioCreate);
            IsLoading = false;
            if (response.Error)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), response.ErrorDescription, resmgr.GetString("Ok", ci));
                return;
            }
            await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Correcto", ci), resmgr.GetString("ServicioFinalizadoCorrect", ci), resmgr.GetString("Ok", ci));
            // Close turns true only after the server accepted the finish.
            Close = true;
        });
    }
}
