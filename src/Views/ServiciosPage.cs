/*
 * Drives a page with two lists of services, upcoming and finished, switched by tapping their
 * headers. The constructor sets a ServiciosViewModel as the binding context and re-checks the
 * empty-list labels on each of its property changes. Each time the page appears, both lists are
 * reloaded in turn. Tapping a service either offers an action sheet that leads to a quote or to
 * finishing it, or opens its detail page directly.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using VelvoTec.Entities;
using VelvoTec.Helpers;
using VelvoTec.ViewModel;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiciosPage : ContentPage
    {
        private Grid Wrapper;
        private StackLayout ServiciosLayout;
        private Label ServiciosLabel;
        private StackLayout FinalizadosLayout;
        private Label FinalizadosLabel;
        private Grid ListFinalizados;
        private ListView ListViewEspera;
        private Label LabelListFinalizados;
        private Grid ListaServicios;
        private Label LabelListServicios;

        private readonly ServiciosViewModel _vm;
        /// <summary>
        /// Strings come from the AppResources set in the assembly that holds TranslateExtension.
        /// </summary>
        private readonly ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
        /// <summary>
        /// The culture is read once, when the page is built, so action-sheet texts keep that
        /// language for this page's life.
        /// </summary>
        private readonly CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

        public ServiciosPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new ServiciosViewModel();
            // Any property change, not only a change to the lists, re-checks whether each list is
            // empty.
            _vm.PropertyChanged += (sender, e) => MostrarVacios();
            BindingContext = _vm;

            ServiciosLayout.GestureRecognizers.Add(new TapGestureRecognizer(view => MostrarLista(false)));
            FinalizadosLayout.GestureRecognizers.Add(new TapGestureRecognizer(view => MostrarLista(true)));
            // The page opens on the upcoming services.
            MostrarLista(false);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The finished services are fetched only after the upcoming ones finish loading.
            await _vm.BuscarServicios();
            await _vm.BuscarFinalizados();
        }

        /// <summary>
        /// Shows the upcoming or the finished services, and colours the header of the one shown.
        /// </summary>
        private void MostrarLista(bool finalizados)
        {
            ListaServicios.IsVisible = !finalizados;
            ListFinalizados.IsVisible = finalizados;
            ServiciosLabel.TextColor = ResourceColor(finalizados ? "WizardInclompleteColor" : "WizardCompleteColor");
            FinalizadosLabel.TextColor = ResourceColor(finalizados ? "WizardCompleteColor" : "WizardInclompleteColor");
        }

        private void MostrarVacios()
        {
            // A label is shown in place of a list that has no items.
            LabelListServicios.IsVisible = !_vm.Servicios.Any();
            LabelListFinalizados.IsVisible = !_vm.Finalizados.Any();
        }

        private async void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var servicio = (Servicio)e.Item;
            ((ListView)sender).SelectedItem = null;
            // The chosen button text is compared with the same resource strings; cancelling, or
            // closing the sheet without a choice, matches neither, and nothing is opened.
            var action = await DisplayActionSheet(resmgr.GetString("MasOpciones", ci), resmgr.GetString("CANCELAR", ci), null,
                resmgr.GetString("Cotizacion", ci), resmgr.GetString("FinServicio", ci));

            if (action == resmgr.GetString("Cotizacion", ci))
                await Navigation.PushAsync(new CotizacionPage(servicio.IdServicio));
            else if (action == resmgr.GetString("FinServicio", ci))
                await Navigation.PushAsync(new ResumenServicioPage(servicio.IdServicio));
        }

        private async void ListViewEspera_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var servicio = (Servicio)e.Item;
            ((ListView)sender).SelectedItem = null;
            // Services on hold skip the action sheet and open their detail page.
            await Navigation.PushAsync(new DetalleServicioPage(servicio.IdServicio));
        }
    }
}
