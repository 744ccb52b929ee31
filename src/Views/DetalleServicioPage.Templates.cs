/*
 * Builds, in code, the two item templates for the service detail page. One is a list cell showing
 * each concept's description and amount side by side, using italic orange labels from a shared
 * helper. The other is a rounded, shadowed card where the bound item itself becomes the image
 * source, and a single tap goes to the page's tap handler. Colours are looked up in the page's
 * resources first, then in the application's.
 */
using FFImageLoading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetalleServicioPage : ContentPage
    {
        private DataTemplate CreateConceptoTemplate()
        {
            // The factory runs once per item, so each cell gets its own grid and labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid { RowSpacing = 0 };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The amount column is fixed at 100 units and the description takes the remaining
                // width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

                var descripcion = CreateConceptoLabel("Descripcion", null);
                Grid.SetColumn(descripcion, 0);
                grid.Children.Add(descripcion);

                // The format turns an amount of 12.5 into "$12.50".
                var importe = CreateConceptoLabel("Importe", "{0:$0.00}");
                Grid.SetColumn(importe, 1);
                grid.Children.Add(importe);

                return new ViewCell { View = grid };
            });
        }

        private Label CreateConceptoLabel(string path, string stringFormat)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Italic,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = (Color)FindStaticResource("OrangeTextColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            // Bindings resolve against each cell's own item, not the page.
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            return label;
        }

        private DataTemplate CreateFotoTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Padding = new Thickness(15, 0, 15, 50)
                };

                var card = new Xamarin.Forms.PancakeView.PancakeView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White,
                    CornerRadius = new CornerRadius(10),
                    HasShadow = true
                };

                var foto = new Image
                {
                    StyleId = "Ftos",
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Binding to "." uses the whole item as the source, so the collection holds image
                // sources rather than objects with a photo property.
                foto.SetBinding(Image.SourceProperty, new Binding("."));

                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // Every generated card subscribes the same page handler, which receives the tapped
                // image as the sender.
                tap.Tapped += OnTapGestureRecognizerTapped;
                foto.GestureRecognizers.Add(tap);

                card.Content = foto;
                layout.Children.Add(card);
                return layout;
            });
        }

        private object FindStaticResource(string key)
        {
            // A key in the page's dictionary overrides the application-wide entry of the same
            // name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
