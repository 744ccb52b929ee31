/*
 * Builds in code a list cell showing one item as a card, with an icon column on the left and three
 * lines of bound text on the right. Each call to LoadDataTemplate creates a new Grid with a fixed
 * 60-unit icon column and a star-sized text column across three auto-height rows. The icon column
 * layers a colored border, a hidden image, a faint circle glyph and a briefcase glyph, with later
 * children drawn on top of earlier ones. The text labels bind to IdServicio, TipoString,
 * FechaString and EstatusString, so they show the item that becomes the cell's BindingContext.
 */
using FFImageLoading.Forms;
using VelvoTec.Views.Shared;
using Xamarin.Forms;

namespace VelvoTec.Views
{
    public partial class ServiciosPage : ContentPage
    {
        private sealed class FinalizadosTemplateLoader
        {
            internal ServiciosPage root;

            /// <summary>
            /// Returns object so it fits a DataTemplate factory. Each call builds a separate view
            /// tree, so cells never share controls.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var card = new Grid
                {
                    HeightRequest = 75,
                    Style = (Style)Application.Current.Resources["CardViewStyle"],
                    BackgroundColor = Color.White,
                    ColumnSpacing = 10,
                    RowSpacing = 0,
                    Margin = new Thickness(10, 5, 10, 5)
                };
                // All three rows size to their content. HeightRequest asks for 75 in total, so the
                // label heights and margins decide how that space is split.
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The icon column is fixed at 60 wide and the text column takes the rest of the
                // width left after the 10-unit column spacing.
                card.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                card.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var border = new BoxView
                {
                    BackgroundColor = (Color)Application.Current.Resources["BorderTextColor"]
                };
                Grid.SetRow(border, 0);
                // Every icon-column child spans all three rows, so the layers stack on the same
                // cell across the full card height.
                Grid.SetRowSpan(border, 3);
                Grid.SetColumn(border, 0);
                card.Children.Add(border);

                // This image starts hidden and nothing here shows it. If it is made visible, it
                // draws above the border and below both glyphs because of the order in which
                // children are added.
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
                card.Children.Add(background);

                var circleIcon = new FontAwesomeIcon
                {
                    Text = Shared.Icon.FACircle,
                    FontSize = 50,
                    TextColor = new Color(0, 0, 0, 0.2),
                    Style = (Style)Application.Current.Resources["FontIcon"],
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // This is a dynamic resource, so the circle follows later changes to
                // "YellowLorvoMex". The static Resources[...] lookups in this method read their
                // values once and throw if the key is missing.
                circleIcon.SetDynamicResource(VisualElement.BackgroundColorProperty, "YellowLorvoMex");
                Grid.SetRow(circleIcon, 0);
                Grid.SetRowSpan(circleIcon, 3);
                Grid.SetColumn(circleIcon, 0);
                card.Children.Add(circleIcon);

                // Added last, the white briefcase draws on top of the circle.
                var briefcaseIcon = new FontAwesomeIcon
                {
                    Text = Shared.Icon.FABriefcase,
                    FontSize = 24,
                    TextColor = Color.White,
                    Style = (Style)Application.Current.Resources["FontIcon"],
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(briefcaseIcon, 0);
                Grid.SetRowSpan(briefcaseIcon, 3);
                Grid.SetColumn(briefcaseIcon, 0);
                card.Children.Add(briefcaseIcon);

                var idServicioLabel = new Label
                {
                    Margin = new Thickness(0, 5, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    TextColor = (Color)Application.Current.Resources["BaseTextColor"],
                    VerticalTextAlignment = TextAlignment.Start
                };
                Grid.SetRow(idServicioLabel, 0);
                Grid.SetColumn(idServicioLabel, 1);
                // The path resolves against the cell's BindingContext. If the property is missing,
                // the binding fails without an exception and the label stays empty.
                idServicioLabel.SetBinding(Label.TextProperty, "IdServicio");
                card.Children.Add(idServicioLabel);

                // The type and date labels sit side by side in row 1, so long text in one leaves
                // less room for the other.
                var detailLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetRow(detailLayout, 1);
                Grid.SetColumn(detailLayout, 1);

                var tipoLabel = new Label
                {
                    Margin = new Thickness(0, 5, 0, 0),
                    Opacity = 0.8,
                    VerticalTextAlignment = TextAlignment.Start,
                    FontSize = 13
                };
                tipoLabel.SetBinding(Label.TextProperty, "TipoString");
                tipoLabel.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
                detailLayout.Children.Add(tipoLabel);

                var fechaLabel = new Label
                {
                    Margin = new Thickness(0, 5, 0, 0),
                    Opacity = 0.8,
                    VerticalTextAlignment = TextAlignment.Start,
                    FontSize = 13
                };
                fechaLabel.SetBinding(Label.TextProperty, "FechaString");
                fechaLabel.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
                detailLayout.Children.Add(fechaLabel);

                card.Children.Add(detailLayout);

                var estatusLabel = new Label
                {
                    Margin = new Thickness(0, 5, 0, 5),
                    TextColor = (Color)Application.Current.Resources["BaseTextColor"],
                    VerticalTextAlignment = TextAlignment.Start,
                    FontSize = 13
                };
                Grid.SetRow(estatusLabel, 2);
                Grid.SetColumn(estatusLabel, 1);
                estatusLabel.SetBinding(Label.TextProperty, "EstatusString");
                card.Children.Add(estatusLabel);

                // The finished card becomes the cell's View, and that cell is what the template
                // hands to the list.
                var cell = new MyViewCell();
                cell.View = card;
                return cell;
            }
        }
    }
}
