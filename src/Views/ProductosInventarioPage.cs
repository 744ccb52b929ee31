/*
 * Code-behind for an inventory product search page, driven by a view model built from a service
 * id. The page listens to the view model's property-change notifications to set the warehouse
 * picker's display text, to show or hide the product panel, and to refresh the search after the
 * panel closes. The user searches by text and taps a list item to load one product. A typed
 * quantity is then validated, and the computed total is confirmed before AsignarACotizacion is
 * called. Alert texts come from a resource manager, and the page broadcasts a message when it
 * disappears.
 */
using GalaSoft.MvvmLight;
using VelvoTec.Entities;
using VelvoTec.Helpers;
using VelvoTec.ViewModel;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\ProductosInventarioPage.xaml")]
    public partial class ProductosInventarioPage : ContentPage
    {
		private ProductosInventarioViewModel _vm;
	    private ResourceManager resmgr;
	    private CultureInfo ci;

        public ProductosInventarioPage (long idServicio)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new ProductosInventarioViewModel(idServicio);
		    // The handler compares property names, including names that act as open and close
		    // signals for the product panel rather than real data properties.
		    _vm.PropertyChanged += VmOnPropertyChanged;
		    this.BindingContext = _vm;
		    // Strings come from AppResources in the assembly that holds TranslateExtension; the
		    // culture is read once here, so alerts keep it even if it changes later.
		    resmgr = new ResourceManager("VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
		    ci = CrossMultilingual.Current.CurrentCultureInfo;
	    }

	    private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
	    {
		    if (e.PropertyName == "Almacenes")
		    {
			    AlmacenesPicker.ItemDisplayBinding = new Binding("Nombre");
		    }

		    if (e.PropertyName == "AbrirProducto")
		    {
			    CvProducto.IsVisible = true;
		    }

		    if (e.PropertyName == "CerrarProducto")
		    {
			    CvProducto.IsVisible = false;
				// Clears the quantity and reruns the search with the current text to refresh the
				// list; unlike the search button, this path does not reject blank text.
				TxtCantidadAgregar.Text = "";
			    _vm.BuscarProductos(EntryBusqueda.Text);
		    }
	    }

		private async void GradientButton_OnClicked(object sender, EventArgs e)
	    {
		    if (string.IsNullOrWhiteSpace(EntryBusqueda.Text))
		    {
			    await DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("IngresarBusqueda", ci), resmgr.GetString("Ok", ci));
			    return;
		    }
		    _vm.BuscarProductos(EntryBusqueda.Text);
	    }

	    private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
	    {
		    // Tapped items that are not ProductoInventario are ignored.
		    var producto = e.Item as ProductoInventario;
		    if (producto != null)
		    {
			    _vm.BuscarProducto(producto.IdProductoInventario);
		    }
	    }

	    private void ClosePopupButton_OnClicked(object sender, EventArgs e)
	    {
			TxtCantidadAgregar.Text = "";
		    CvProducto.IsVisible = false;
	    }

	    private async void AgregarButton_OnClicked(object sender, EventArgs e)
	    {
		    // Empty or blank quantity, or a number of zero or less, is rejected; text that is not a
		    // decimal gets a different message.
		    if (string.IsNullOrWhiteSpace(TxtCantidadAgregar.Text) || decimal.TryParse(TxtCantidadAgregar.Text, out var escrita) && escrita <= 0)
		    {
			    DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("CantidadMayorCero", ci), resmgr.GetString("Ok", ci));
			    return;
		    }

		    decimal cantidad;
		    // To reach this line, the text is non-blank and either parsed as a positive number or
		    // failed to parse; with a price of 10 and text "3", the confirmation shows $30.
		    if (decimal.TryParse(TxtCantidadAgregar.Text, out cantidad))
		    {
			    bool answer = await DisplayAlert(resmgr.GetString("Confirmar", ci), $"{resmgr.GetString("ConfirmarAgregarProducto", ci)} ${_vm.Producto.Precio * cantidad}", resmgr.GetString("Si", ci), resmgr.GetString("No", ci));
				if (answer)
				{
					_vm.AsignarACotizacion(_vm.Producto.IdProductoInventario, cantidad);
				}
			}
		    else
		    {
			    DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("SoloNumeros", ci), resmgr.GetString("Ok", ci));
		    }
	    }

	    protected override void OnDisappearing()
	    {
		    // Sent with this page as sender on every disappearance, before the base handling runs.
		    MessagingCenter.Send(this, "InventarioClosed");
		    base.OnDisappearing();
	    }
    }
}
