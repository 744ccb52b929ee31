/*
 * Builds, entirely in code, the list cell that shows one service item. A nested loader keeps a
 * reference to the page and calls its cell factory, which returns a fresh cell each time it is
 * called. The factory lays out a card grid with a decorated icon column on the left and three rows
 * of text bound to properties of the item. Colors and styles come from a helper that checks the
 * page's resources first and then the application's.
 */
using FFImageLoading.Forms;
using VelvoTec.Views.Shared;
using Xamarin.Forms;

namespace VelvoTec.Views
{
	public partial class ServiciosPage : ContentPage
    {
        /// <summary>
        /// Pairs a page with the template, so that loading the template builds a cell through that
        /// page's factory and resource lookups.
        /// </summary>
        private sealed class ServiciosTemplateLoader
        {
            /// <summary>
            /// Must be set before LoadDataTemplate is called, or that call throws a
            /// NullReferenceException.
            /// </summary>
            internal ServiciosPage root;

            internal object LoadDataTemplate() => root.CreateServicioCell();
        }

        /// <summary>
        /// The bindings use bare property paths, so they resolve against the BindingContext the
        /// list gives each cell, which is the item for that row.
        /// </summary>
        private MyViewCell CreateServicioCell()
        {
            var cell = new MyViewCell();

            // The card is 75 units tall. Its 60-unit first column holds the icon stack, and the
            // star column takes the remaining width for the three auto-height text rows.
            var grid = new Grid
            {
                HeightRequest = 75,
                Style = (Style)FindStaticResource("CardViewStyle"),
                BackgroundColor = Color.White,
                ColumnSpacing = 10,
                RowSpacing = 0,
                Margin = new Thickness(10, 5, 10, 5)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Every view in column 0 spans all three rows. Children added later draw on top, so
            // this box is the bottom layer.
            var border = new BoxView
            {
                BackgroundColor = (Color)FindStaticResource("BorderTextColor")
            };
            Grid.SetRow(border, 0);
            Grid.SetRowSpan(border, 3);
            Grid.SetColumn(border, 0);
            grid.Children.Add(border);

            // The image is added hidden, so it takes no part in what the cell shows unless
            // something later sets IsVisible.
            var background = new CachedImage
            {
                IsVisible = false,
                Source = "gray_button.png",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FadeAnimationEnabled = false,
                Aspect = Aspect.AspectFill
            };
            Grid.SetRow(background, 0);
            Grid.SetRowSpan(background, 3);
            Grid.SetColumn(background, 0);
            grid.Children.Add(background);

            // The black circle glyph at 20% alpha only darkens the yellow background set below it.
            var circleIcon = new FontAwesomeIcon
            {
                Text = Shared.Icon.FACircle,
                FontSize = 50,
                TextColor = new Color(0, 0, 0, 0.2),
                Style = (Style)FindStaticResource("FontIcon"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // A dynamic resource follows later changes to that key, while the FindStaticResource
            // values in this method are read once, when the cell is built.
            circleIcon.SetDynamicResource(VisualElement.BackgroundColorProperty, "YellowLorvoMex");
            Grid.SetRow(circleIcon, 0);
            Grid.SetRowSpan(circleIcon, 3);
            Grid.SetColumn(circleIcon, 0);
            grid.Children.Add(circleIcon);

            // Added last in column 0, so the white briefcase glyph draws above the circle.
            var briefcaseIcon = new FontAwesomeIcon
            {
                Text = Shared.Icon.FABriefcase,
                FontSize = 24,
                TextColor = Color.White,
                Style = (Style)FindStaticResource("FontIcon"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(briefcaseIcon, 0);
            Grid.SetRowSpan(briefcaseIcon, 3);
            Grid.SetColumn(briefcaseIcon, 0);
            grid.Children.Add(briefcaseIcon);

            var idLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                TextColor = (Color)FindStaticResource("BaseTextColor"),
                VerticalTextAlignment = TextAlignment.Start
            };
            idLabel.SetBinding(Label.TextProperty, "IdServicio");
            Grid.SetRow(idLabel, 0);
            Grid.SetColumn(idLabel, 1);
            grid.Children.Add(idLabel);

            // The type and date labels share row 1 side by side. The layout gets its grid position
            // here and is added to the grid after both labels are in it.
            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(detailsLayout, 1);
            Grid.SetColumn(detailsLayout, 1);

            var tipoLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                Opacity = 0.8,
                VerticalTextAlignment = TextAlignment.Start,
                FontSize = 13
            };
            tipoLabel.SetBinding(Label.TextProperty, "TipoString");
            tipoLabel.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
            detailsLayout.Children.Add(tipoLabel);

            var fechaLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                Opacity = 0.8,
                VerticalTextAlignment = TextAlignment.Start,
                FontSize = 13
            };
            fechaLabel.SetBinding(Label.TextProperty, "FechaString");
            fechaLabel.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
            detailsLayout.Children.Add(fechaLabel);

            grid.Children.Add(detailsLayout);

            // The bottom margin of 5 keeps the last row clear of the card's lower edge.
            var estatusLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 5),
                TextColor = (Color)FindStaticResource("BaseTextColor"),
                VerticalTextAlignment = TextAlignment.Start,
                FontSize = 13
            };
            estatusLabel.SetBinding(Label.TextProperty, "EstatusProveedorString");
            Grid.SetRow(estatusLabel, 2);
            Grid.SetColumn(estatusLabel, 1);
            grid.Children.Add(estatusLabel);

            cell.View = grid;
            return cell;
        }

        /// <summary>
        /// A key found in the page's own dictionary takes precedence over the same key at
        /// application level.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The application dictionary's indexer throws if the key is absent there too.
            return Application.Current.Resources[key];
        }
    }
}
