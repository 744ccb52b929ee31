/*
 * Shows one request from the view model on a map-based page. When the view model reports a new
 * request, the page places a single fixed pin at its coordinates. Tapping the map opens the
 * platform's maps URL for that location, and tapping an image opens ImagenPage. Changes to the
 * accepted and rejected properties play their animations, and each time the page appears it awaits
 * the view model's Buscar.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;
using VelvoTec.ViewModel;
using VelvoTec.Views.Common;
using System.Linq;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SolicitudesPage : ContentPage
    {
        /// <summary>
        /// Subscribed in the constructor; the handler reacts to changes by property name.
        /// </summary>
        private SolicitudesViewModel _vm { get; set; }

        public SolicitudesPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new SolicitudesViewModel();
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;
        }

        private void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            // The image source's string form carries a "Uri: " prefix, which is stripped to leave
            // the link that ImagenPage receives.
            string link = ((Image)sender).Source.ToString().Replace("Uri: ", "");

            ImagenPage imagenPage = new ImagenPage(link);

            // Checking both stacks stops repeated taps from pushing a second ImagenPage while one
            // is already shown.
            bool existePageStack = Navigation.NavigationStack.Any(x => x.GetType() == typeof(ImagenPage));
            bool existePageModal = Navigation.ModalStack.Any(x => x.GetType() == typeof(ImagenPage));

            if (!existePageStack && !existePageModal)
                Navigation.PushAsync(imagenPage);
        }

        private void VmOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_vm.Aceptado))
            {
                AvAceptar.Play();
            }

            if (e.PropertyName == nameof(_vm.Rechazado))
            {
                AvRechazar.Play();
            }

            if (e.PropertyName == nameof(_vm.Solicitud))
            {
                // A null request leaves the current pin and region as they are.
                if (_vm.Solicitud != null)
                {
                    AddMarker(_vm.Solicitud.Latitud, _vm.Solicitud.Longitud, _vm.Solicitud.Direccion);                    
                }
            }
        }

        private async void AddMarker(double latitud, double longitud, string direccion)
        {
            var icon = BitmapDescriptorFactory.FromView(new BindingPinView());
            await Task.Delay(1000);

            var pin = new Pin
            {
                Type = PinType.Place,
                Label = string.IsNullOrEmpty(direccion) ? "-" : direccion,
                Position = new Position(latitud, longitud),
                IsDraggable = false,
                Icon = icon
            };

            // Clearing first keeps at most one pin, so a new request replaces the previous marker.
            map.Pins.Clear();
            map.Pins.Add(pin);

            map.HasRotationEnabled = false;
            map.HasScrollEnabled = false;
            map.HasZoomEnabled = false;

            // Removing before adding leaves exactly one subscription after repeated AddMarker
            // calls, so one tap opens one URL.
            map.MapClicked -= Map_MapClicked;
            map.MapClicked += Map_MapClicked;

            // Centres on the pin with a 50-metre radius, animated.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(latitud, longitud), Xamarin.Forms.GoogleMaps.Distance.FromMeters(50)), true);
        }

        private void Map_MapClicked(object sender, MapClickedEventArgs e)
        {
            String uri = string.Empty;

            // On platforms other than Android and iOS, uri stays empty.
            Device.OnPlatform(Android: () => { uri = "http://maps.google.com/maps"; }, iOS: () => { uri = "http://maps.apple.com/maps"; });

            // Invariant formatting keeps a dot as the decimal separator, for example
            // ?q=-12.05,-77.04, whatever the device culture.
            Device.OpenUri(new Uri(FormattableString.Invariant($"{uri}?q={_vm.Solicitud.Latitud},{_vm.Solicitud.Longitud}")));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including a return from ImagenPage.
            await _vm.Buscar();
        }
    }
}
