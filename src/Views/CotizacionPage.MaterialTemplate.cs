/*
 * Builds in code the list cell for a quote page: a white card with a layered icon badge on the
 * left and, on the right, a description, quantity and price bound to each row's item.
 * LoadDataTemplate puts the card together. It reads styles through GetStaticResource, which checks
 * the page's resources before the application's, and it gets caption text from Translate. Colours
 * that must follow later resource changes are set as dynamic resources, while styles are looked up
 * once.
 */
using Xamarin.Forms;
using FFImageLoading.Forms;
using VelvoTec.Helpers;
using VelvoTec.Views.Shared;

namespace VelvoTec.Views
{
	public partial class CotizacionPage : ContentPage
	{
		/// <summary>
		/// Creates a new cell on each call, so every row gets its own view tree. The bindings
		/// resolve against that row's BindingContext.
		/// </summary>
		object LoadDataTemplate ()
		{
			var cell = new ViewCell ();

			// If "CardViewStyle" is missing from both dictionaries, GetStaticResource returns null
			// and the cast gives a null Style instead of throwing.
			var cardGrid = new Grid {
				Margin = new Thickness (10d, 5d, 10d, 5d),
				BackgroundColor = Color.White,
				HeightRequest = 60d,
				Style = (Style)GetStaticResource ("CardViewStyle")
			};
			cardGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			// A fixed 80-unit column holds the stacked badge layers, and the star column takes the
			// remaining width for the details.
			cardGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (80d) });
			cardGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });

			var buttonImage = new CachedImage {
				Aspect = Aspect.AspectFill,
				FadeAnimationEnabled = false,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Source = "gray_button.png",
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow (buttonImage, 0);
			Grid.SetColumn (buttonImage, 0);
			// The image, circle and wrench all sit in cell (0,0). They are added in that order, so
			// each later child draws on top of the earlier ones.
			cardGrid.Children.Add (buttonImage);

			var circleIcon = new FontAwesomeIcon {
				FontSize = 55d
			};
			Grid.SetRow (circleIcon, 0);
			Grid.SetColumn (circleIcon, 0);
			// Dynamic resource, so the badge colour follows later changes to the "YellowLorvoMex"
			// resource, unlike the static lookups used for styles.
			circleIcon.SetDynamicResource (VisualElement.BackgroundColorProperty, "YellowLorvoMex");
			circleIcon.HorizontalTextAlignment = TextAlignment.Center;
			circleIcon.Style = (Style)GetStaticResource ("FontIcon");
			circleIcon.Text = Shared.Icon.FACircle;
			// Black at alpha 0.2, so the circle glyph shades the yellow background instead of
			// hiding it.
			circleIcon.TextColor = new Color (0d, 0d, 0d, 0.2d);
			circleIcon.VerticalTextAlignment = TextAlignment.Center;
			cardGrid.Children.Add (circleIcon);

			var wrenchIcon = new FontAwesomeIcon {
				FontSize = 27d,
				HorizontalTextAlignment = TextAlignment.Center,
				Style = (Style)GetStaticResource ("FontIcon"),
				Text = Shared.Icon.FAWrench,
				TextColor = Color.White,
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetRow (wrenchIcon, 0);
			Grid.SetColumn (wrenchIcon, 0);
			cardGrid.Children.Add (wrenchIcon);

			var detailGrid = new Grid {
				ColumnSpacing = 20d,
				RowSpacing = 0d
			};
			Grid.SetRow (detailGrid, 0);
			Grid.SetColumn (detailGrid, 1);
			// Two equal star columns share the width left after the 20-unit ColumnSpacing; for
			// example, a 220-unit width gives 100 units to each.
			detailGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (50d, GridUnitType.Star) });
			detailGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (50d, GridUnitType.Star) });
			// Auto rows size to their content: the description goes on top and the quantity below,
			// while the price spans both rows in the right column.
			detailGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			detailGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

			var descriptionLabel = new Label {
				Margin = new Thickness (0d, 0d, 0d, 0d),
				FontSize = 14d,
				HorizontalTextAlignment = TextAlignment.Start,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			Grid.SetRow (descriptionLabel, 0);
			Grid.SetColumn (descriptionLabel, 0);
			descriptionLabel.SetBinding (Label.TextProperty, "Descripcion");
			// The text colour comes from the item's EstatusColor property rather than from a
			// resource.
			descriptionLabel.SetBinding (Label.TextColorProperty, "EstatusColor");
			descriptionLabel.VerticalTextAlignment = TextAlignment.Start;
			detailGrid.Children.Add (descriptionLabel);

			var quantityLayout = new StackLayout {
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetRow (quantityLayout, 1);
			Grid.SetColumn (quantityLayout, 0);

			var quantityCaption = new Label {
				FontSize = 14d,
				HorizontalTextAlignment = TextAlignment.Start,
				Opacity = 0.7d,
				Text = Translate ("Cantidad")
			};
			// The caption and value labels share BaseTextColor at 0.7 opacity, bound dynamically
			// so they follow changes to that resource.
			quantityCaption.SetDynamicResource (Label.TextColorProperty, "BaseTextColor");
			quantityCaption.VerticalTextAlignment = TextAlignment.Start;
			quantityLayout.Children.Add (quantityCaption);

			var quantityLabel = new Label {
				FontSize = 14d,
				HorizontalTextAlignment = TextAlignment.Start,
				Opacity = 0.7d
			};
			quantityLabel.SetBinding (Label.TextProperty, "TextCantidad");
			quantityLabel.SetDynamicResource (Label.TextColorProperty, "BaseTextColor");
			quantityLabel.VerticalTextAlignment = TextAlignment.Start;
			quantityLayout.Children.Add (quantityLabel);
			detailGrid.Children.Add (quantityLayout);

			var priceLayout = new StackLayout {
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			Grid.SetRow (priceLayout, 0);
			// Spanning both rows lets the price caption and value stack vertically beside the
			// description and quantity.
			Grid.SetRowSpan (priceLayout, 2);
			Grid.SetColumn (priceLayout, 1);

			var priceCaption = new Label {
				Margin = new Thickness (0d, 0d, 5d, 0d),
				FontSize = 14d,
				HorizontalTextAlignment = TextAlignment.End,
				Opacity = 0.7d,
				Text = Translate ("Precio")
			};
			priceCaption.SetDynamicResource (Label.TextColorProperty, "BaseTextColor");
			priceCaption.VerticalTextAlignment = TextAlignment.End;
			priceLayout.Children.Add (priceCaption);

			var priceLabel = new Label {
				Margin = new Thickness (0d, 0d, 5d, 0d),
				FontSize = 14d,
				HorizontalTextAlignment = TextAlignment.End,
				Opacity = 0.7d
			};
			priceLabel.SetBinding (Label.TextProperty, "TextImporte");
			priceLabel.SetDynamicResource (Label.TextColorProperty, "BaseTextColor");
			priceLabel.VerticalTextAlignment = TextAlignment.End;
			priceLayout.Children.Add (priceLabel);
			detailGrid.Children.Add (priceLayout);

			cardGrid.Children.Add (detailGrid);
			cell.View = cardGrid;
			return cell;
		}

		/// <summary>
		/// Lookup order is page Resources first, then Application.Current.Resources, so a
		/// page-level entry wins when a key exists in both. The method returns null when the key is
		/// absent or no application is set.
		/// </summary>
		object GetStaticResource (string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue (key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue (key, out value))
				return value;
			return null;
		}

		static string Translate (string key)
		{
			// Uses the markup extension outside XAML by setting Text and calling ProvideValue
			// without a service provider; a non-string result would make the cast throw
			// InvalidCastException.
			return (string)new TranslateExtension { Text = key }.ProvideValue (null);
		}
	}
}
