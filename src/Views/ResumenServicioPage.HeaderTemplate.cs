/*
 * Builds a service summary view in code: a Grid with a bound map in the top row, then stacked
 * caption and value sections, one per later row. It returns the view without setting a binding
 * context. Every binding path, such as "Map", "Servicio.*", "ServicioCreate.*" and "Image",
 * resolves against whatever context the caller or an ancestor supplies. CreateSection places each
 * section in its row. CreateCaptionLabel gets translated caption text, and CreateValueLabel binds
 * the value text. FindResource reads the page's resources before falling back to the application's
 * resources, so Application.Current must be set before LoadDataTemplate runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using VelvoTec.Helpers;
using VelvoTec.Views.Shared;
using System.Runtime.CompilerServices;
using VelvoTec.Views.Common;
using Xamarin.Forms.GoogleMaps;
using VelvoTec.Views.Templates;

namespace VelvoTec.Views
{
	public partial class ResumenServicioPage : ContentPage
	{
		public ResumenServicioPage ()
		{
			// Loads the page's markup-defined members and resources, which FindResource may read
			// later when LoadDataTemplate is called.
			InitializeComponent ();
		}

		internal View LoadDataTemplate ()
		{
			var layout = new Grid
			{
				ColumnSpacing = 0d,
				HorizontalOptions = LayoutOptions.Fill,
				RowSpacing = 5d,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Auto rows size each section to its own content rather than dividing the height
			// evenly. The section helpers assign rows 0 through 8 by index.
			for (int i = 0; i < 10; i++)
				layout.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

			var mapGrid = new Grid
			{
				Padding = new Thickness (0d),
				HeightRequest = new OnIdiom<double> { Phone = 200d, Tablet = 300d }
			};
			Grid.SetRow (mapGrid, 0);
			var mapView = new ContentView ();
			// The map control itself comes from the binding context's "Map" value, so the view has
			// no map until that value is set.
			mapView.SetBinding (ContentView.ContentProperty, new Binding ("Map"));
			mapGrid.Children.Add (mapView);
			layout.Children.Add (mapGrid);

			var numeroSection = CreateSection (1, new Thickness (10d, 10d, 10d, 0d));
			numeroSection.HorizontalOptions = LayoutOptions.FillAndExpand;
			numeroSection.Children.Add (CreateCaptionLabel ("NumServicio"));
			var numeroLabel = CreateValueLabel ("Servicio.IdServicio");
			numeroLabel.HorizontalTextAlignment = TextAlignment.Start;
			numeroSection.Children.Add (numeroLabel);
			layout.Children.Add (numeroSection);

			var tipoSection = CreateSection (2, new Thickness (10d, 10d, 10d, 0d));
			tipoSection.HorizontalOptions = LayoutOptions.FillAndExpand;
			tipoSection.Children.Add (CreateCaptionLabel ("Tipo"));
			var tipoLabel = CreateValueLabel ("Servicio.TipoFechaString");
			tipoLabel.HorizontalTextAlignment = TextAlignment.Start;
			tipoSection.Children.Add (tipoLabel);
			layout.Children.Add (tipoSection);

			var estatusSection = CreateSection (3, new Thickness (10d, 10d, 10d, 0d));
			estatusSection.HorizontalOptions = LayoutOptions.FillAndExpand;
			estatusSection.Children.Add (CreateCaptionLabel ("Estatus"));
			var estatusLabel = CreateValueLabel ("Servicio.EstatusProveedorString");
			estatusLabel.HorizontalTextAlignment = TextAlignment.Start;
			estatusSection.Children.Add (estatusLabel);
			layout.Children.Add (estatusSection);

			var detalleSection = CreateSection (4, new Thickness (10d, 10d, 10d, 0d));
			detalleSection.HorizontalOptions = LayoutOptions.FillAndExpand;
			detalleSection.Children.Add (CreateCaptionLabel ("Detalle"));
			var detalleLabel = CreateValueLabel ("Servicio.Detalle");
			detalleLabel.HorizontalTextAlignment = TextAlignment.Start;
			detalleSection.Children.Add (detalleLabel);
			layout.Children.Add (detalleSection);

			// Unlike its neighbours, this section has no top margin and keeps default horizontal
			// options, so it sits directly under the Detalle section.
			var categoriaSection = CreateSection (5, new Thickness (10d, 0d, 10d, 0d));
			categoriaSection.Children.Add (CreateCaptionLabel ("Categoria"));
			var categoriaLabel = CreateValueLabel ("Servicio.CategoriasList");
			categoriaLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
			categoriaLabel.VerticalOptions = LayoutOptions.FillAndExpand;
			categoriaSection.Children.Add (categoriaLabel);
			layout.Children.Add (categoriaSection);

			var ubicacionSection = CreateSection (6, new Thickness (10d, 10d, 10d, 0d));
			ubicacionSection.HorizontalOptions = LayoutOptions.FillAndExpand;
			ubicacionSection.Children.Add (CreateCaptionLabel ("Ubicacion"));
			ubicacionSection.Children.Add (CreateValueLabel ("Servicio.Direccion"));
			layout.Children.Add (ubicacionSection);

			var fotoSection = CreateSection (7, new Thickness (10d, 10d, 10d, 0d));
			fotoSection.HorizontalOptions = LayoutOptions.FillAndExpand;
			fotoSection.Children.Add (CreateCaptionLabel ("FotografiaServicioTerminado"));

			var imagenFinal = new StackLayout
			{
				StyleId = "ImagenFinal",
				Margin = new Thickness (10d),
				BackgroundColor = (Color)FindResource ("TranslucidOrange"),
				HeightRequest = 230d,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Spacing = 10d,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Taps anywhere on the orange panel, including the images and icon inside it, go to
			// TapGestureRecognizer_OnTapped.
			var tapGesture = new TapGestureRecognizer ();
			tapGesture.Tapped += TapGestureRecognizer_OnTapped;
			imagenFinal.GestureRecognizers.Add (tapGesture);

			var imageGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			var fotoFinal = new Image { VerticalOptions = LayoutOptions.CenterAndExpand };
			fotoFinal.SetBinding (Image.SourceProperty, new Binding ("ServicioCreate.FotoDocumentacionFinal"));
			// These children get no row or column, so the final photo, the bound "Image" and the
			// camera icon share cell 0,0 and overlap. Each later child draws over the earlier
			// ones, leaving the icon on top.
			imageGrid.Children.Add (fotoFinal);
			var imagen = new Image { VerticalOptions = LayoutOptions.CenterAndExpand };
			imagen.SetBinding (Image.SourceProperty, new Binding ("Image"));
			imageGrid.Children.Add (imagen);
			var cameraIcon = new FontAwesomeIcon
			{
				FontFamily = (string)FindResource ("IconsFontFamily"),
				FontSize = 25d,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = Shared.Icon.FACamera,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};
			cameraIcon.SetDynamicResource (Label.TextColorProperty, "BorderTextColor");
			imageGrid.Children.Add (cameraIcon);
			imagenFinal.Children.Add (imageGrid);
			fotoSection.Children.Add (imagenFinal);

			fotoSection.Children.Add (CreateCaptionLabel ("Comentarios"));
			var comentarios = new Editor
			{
				FontSize = 15d,
				HeightRequest = 60d
			};
			// Editor text binds two-way by default, so edits write back into
			// ServicioCreate.ComentariosDocumentacionFinal.
			comentarios.SetBinding (Editor.TextProperty, new Binding ("ServicioCreate.ComentariosDocumentacionFinal"));
			comentarios.SetDynamicResource (Editor.TextColorProperty, "BaseTextColor");
			fotoSection.Children.Add (comentarios);
			layout.Children.Add (fotoSection);

			var materialesSection = CreateSection (8, new Thickness (10d, 10d, 10d, 0d));
			materialesSection.VerticalOptions = LayoutOptions.Fill;
			materialesSection.Children.Add (CreateCaptionLabel ("Materiales"));
			layout.Children.Add (materialesSection);

			return layout;
		}

		/// <summary>
		/// Sets the attached Grid row on the new section, so the caller only needs to add it to the
		/// grid. The row index must exist among the grid's RowDefinitions to be placed as intended.
		/// </summary>
		private static StackLayout CreateSection (int row, Thickness margin)
		{
			var section = new StackLayout
			{
				Margin = margin,
				Orientation = StackOrientation.Vertical
			};
			Grid.SetRow (section, row);
			return section;
		}

		/// <summary>
		/// Caption text is fixed when the label is built from the translated key. The colour
		/// follows the "BorderTextColor" dynamic resource.
		/// </summary>
		private static Label CreateCaptionLabel (string key)
		{
			var label = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 12d,
				Text = Translate (key)
			};
			label.SetDynamicResource (Label.TextColorProperty, "BorderTextColor");
			return label;
		}

		/// <summary>
		/// The text is bound to the given path on the inherited binding context. For example,
		/// "Servicio.Detalle" shows the Detalle property of the context's Servicio.
		/// </summary>
		private static Label CreateValueLabel (string path)
		{
			var label = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 12d
			};
			label.SetBinding (Label.TextProperty, new Binding (path));
			label.SetDynamicResource (Label.TextColorProperty, "BaseTextColor");
			return label;
		}

		private static string Translate (string key)
		{
			// Resolves the key through TranslateExtension without a service provider, outside any
			// XAML parsing, and casts the result to string.
			return (string)new TranslateExtension { Text = key }.ProvideValue (null);
		}

		/// <summary>
		/// Page-level entries override application-level ones with the same key. If neither
		/// dictionary holds the key, the application ResourceDictionary indexer throws.
		/// </summary>
		private object FindResource (string key)
		{
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
