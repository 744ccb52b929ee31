/*
 * Shows the details of one service, looked up by its id. The constructor builds the XAML, sets
 * item templates for receipts, materials and photos, then binds a new view model. Tapping a photo
 * pushes an image page unless one is already open.
 */
using System;
using System.Linq;
using VelvoTec.ViewModel;
using Xamarin.Forms;

namespace VelvoTec.Views
{
	public partial class DetalleServicioPage
	{
		private readonly DetalleServicioViewModel _vm;

		public DetalleServicioPage(long idServicio)
		{
			NavigationPage.SetHasNavigationBar(this, false);
			// Must run before the templates are set, because ListViewRecibos, ListViewMateriales
			// and CarouselFotos are created by it.
			InitializeComponent();
			CargarPlantillaRecibos();
			ListViewMateriales.ItemTemplate = CreateConceptoTemplate();
			CarouselFotos.ItemTemplate = CreateFotoTemplate();
			_vm = new DetalleServicioViewModel(idServicio);
			BindingContext = _vm;
		}

		/// <summary>
		/// Opens the tapped photo on its own page, once.
		/// </summary>
		private void OnTapGestureRecognizerTapped(object sender, EventArgs args)
		{
			// The source's text carries a "Uri: " prefix; removing it leaves the link that
			// ImagenPage receives.
			string link = ((Image)sender).Source.ToString().Replace("Uri: ", "");

			// Checking both the navigation and modal stacks stops repeated taps from opening a
			// second ImagenPage.
			if (!Navigation.NavigationStack.Any(x => x.GetType() == typeof(ImagenPage)) && !Navigation.ModalStack.Any(x => x.GetType() == typeof(ImagenPage)))
				Navigation.PushAsync(new ImagenPage(link));
		}

		private void CargarPlantillaRecibos()
		{
			ListViewRecibos.ItemTemplate = new DataTemplate(() =>
			{
				var grid = new Grid { RowSpacing = 0 };
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				// The price gets a fixed 100-unit column, and the description fills the remaining
				// width.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

				var labelDescripcion = new Label()
				{
					FontAttributes = FontAttributes.Italic,
					FontSize = 12,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					HorizontalTextAlignment = TextAlignment.End,
					VerticalTextAlignment = TextAlignment.Center,
					TextColor = (Color)Application.Current.Resources["BaseTextColor"]
				};
				Grid.SetColumn(labelDescripcion, 0);
				labelDescripcion.SetBinding(Label.TextProperty, "Descripcion");
				grid.Children.Add(labelDescripcion);

				var labelPrecio = new Label()
				{
					FontAttributes = FontAttributes.Italic,
					FontSize = 12,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					HorizontalTextAlignment = TextAlignment.End,
					VerticalTextAlignment = TextAlignment.Center,
					TextColor = (Color)Application.Current.Resources["BaseTextColor"]
				};
				Grid.SetColumn(labelPrecio, 1);
				// Formats the amount with two decimals and a leading dollar sign, so 12.5 shows as
				// "$12.50".
				labelPrecio.SetBinding(Label.TextProperty, new Binding("Importe", stringFormat: "{0:$0.00}"));
				grid.Children.Add(labelPrecio);

				return new ViewCell { View = grid };
			});
		}
	}
}
