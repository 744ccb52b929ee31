/*
 * Shows the materials of one service's quote and lets the user add, edit or delete them. A view
 * model built from the service id holds the list and commands, and the page pops itself when the
 * view model's Close turns true. Child pages for adding or editing materials report back through
 * MessagingCenter messages, and each message reloads the list. Action sheet labels and the checks
 * on the user's answer both use the same localized strings from resmgr and ci.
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
	public partial class CotizacionPage : ContentPage
	{
		private CotizacionViewModel _vm;
		
		/// <summary>
		/// Both are set at the end of the constructor, so localized strings are only available from
		/// then on.
		/// </summary>
		private ResourceManager resmgr;
		CultureInfo ci;
		
		public CotizacionPage(long idServicio)
		{
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();
			_vm = new CotizacionViewModel(idServicio);
			_vm.PropertyChanged += VmOnPropertyChanged;
			BindingContext = _vm;
			ListViewMateriales.ItemTemplate = new DataTemplate(() =>
			{
				// Each row's context action deletes its material through the view model.
				var cell = (ViewCell)LoadDataTemplate();
				var eliminar = new MenuItem { Text = Translate("Eliminar"), IsDestructive = true, Command = _vm.EliminarCommand };
				eliminar.SetBinding(MenuItem.CommandParameterProperty, "IdServicioMaterial");
				cell.ContextActions.Add(eliminar);
				return cell;
			});
			
			// A true flag from AddMaterialViewModel reloads the list; false changes nothing.
			MessagingCenter.Subscribe<AddMaterialViewModel, bool>(this, "MaterialAdded", Callback);
			
			resmgr =  new ResourceManager("VelvoTec.Resources.AppResources",typeof(TranslateExtension).GetTypeInfo().Assembly);
			ci = CrossMultilingual.Current.CurrentCultureInfo;
		}

		protected override void OnDisappearing()
		{
			// Sent on each disappearance, which also happens when a child page is pushed over this
			// one.
			MessagingCenter.Send(this, "CotizacionTerminada");
			base.OnDisappearing();
		}

		private void VmOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Close")
			{
				// Only a change that leaves Close true pops the page; setting it back to false is
				// ignored.
				if (_vm.Close)
				{
					Navigation.PopAsync();
				}
			}
		}
		void Callback(AddMaterialViewModel addMaterialViewModel, bool materiales)
		{
			if (materiales){
				_vm.BuscarMateriales();
			}
		}

		async void RoundedButton_OnClicked(object sender, EventArgs e)
		{
			var answer = await DisplayActionSheet(resmgr.GetString("MaterialDesde", ci), resmgr.GetString("CANCELAR", ci), null, resmgr.GetString("Inventario", ci), resmgr.GetString("Otro", ci));
			// The answer is matched against the same localized labels, so cancelling or dismissing
			// the sheet matches neither branch.
			if(answer==resmgr.GetString("Inventario",ci))
			{
				// Skips the push if an inventory page is already in either stack, for example
				// after a quick double tap.
				if(!Navigation.NavigationStack.Any(x=> x.GetType() == typeof(ProductosInventarioPage)) && !Navigation.ModalStack.Any(x=> x.GetType() == typeof(ProductosInventarioPage)))
				{
					await Navigation.PushAsync(new ProductosInventarioPage(_vm.IdServicio));
					// One-shot subscription: on the first InventarioClosed it removes itself and
					// then reloads the materials.
					MessagingCenter.Subscribe<ProductosInventarioPage>(this, "InventarioClosed", (page) => {
						MessagingCenter.Unsubscribe<ProductosInventarioPage>(this, "InventarioClosed");
						_vm.BuscarMateriales();
					});
				}
			}
			else if(answer==resmgr.GetString("Otro", ci)){
				 if(!Navigation.NavigationStack.Any(x=> x.GetType() == typeof(AddMaterialPage)) && !Navigation.ModalStack.Any(x=> x.GetType() == typeof(AddMaterialPage)))
					await Navigation.PushAsync(new AddMaterialPage(_vm.IdServicio));
			}
		}

		async void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			var item = ((ListView)sender).SelectedItem;
			var material = (Materiales)item;
			if(material.Editable){
				if(!Navigation.NavigationStack.Any(x=> x.GetType() == typeof(AddMaterialPage)) && !Navigation.ModalStack.Any(x=> x.GetType() == typeof(AddMaterialPage))){
					
					// Subscribed before the push so the close message is not missed; it reloads
					// both materials and rate, then removes itself.
					MessagingCenter.Subscribe<AddMaterialPage>(this, "CloseAddMaterial", (page) => {
						MessagingCenter.Unsubscribe<AddMaterialPage>(this, "CloseAddMaterial");
						_vm.BuscarMateriales();
						_vm.BuscarTarifa();
					});
					await Navigation.PushAsync(new AddMaterialPage(material));
				}
			}else{
				// Materials that cannot be edited show an error instead of opening the editor.
				await DisplayAlert(resmgr.GetString("Error",ci), resmgr.GetString("ErrorEditarCotizacionAceptada",ci), resmgr.GetString("Ok", ci));
			}
		}
	}
}
