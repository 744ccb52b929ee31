/*
 * Builds in code the list row for a product inventory item. It is a white card grid with an image
 * on the left that spans all four rows, and four stacked labels on the right. Each view binds by
 * property name to the row's binding context, so the returned ViewCell shows whichever item the
 * list assigns to it.
 */
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace VelvoTec.Views
{
    public partial class ProductosInventarioPage : ContentPage
    {
        /// <summary>
        /// Each call creates a new loader and a new view tree, so cells never share view instances;
        /// the result is typed as object rather than ViewCell.
        /// </summary>
        private static object LoadProductoTemplate() => new ProductoTemplateLoader().LoadDataTemplate();

        private sealed class ProductoTemplateLoader
        {
            internal object LoadDataTemplate()
            {
                // "CardViewStyle" is read once through the resource indexer, so it must already be
                // in Application.Current.Resources when a cell is built.
                var card = new Grid
                {
                    Margin = new Thickness(15.0, 10.0, 15.0, 10.0),
                    BackgroundColor = Color.White,
                    HeightRequest = 100.0,
                    Style = (Style)Application.Current.Resources["CardViewStyle"],
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(80) },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var imagen = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The image sits in the fixed 80-unit first column, and AspectFill crops the
                // picture to fill that area.
                imagen.SetBinding(CachedImage.SourceProperty, new Binding("ImagenProducto"));
                Grid.SetRow(imagen, 0);
                // Spanning all four Auto rows makes the image as tall as the stacked labels.
                Grid.SetRowSpan(imagen, 4);
                Grid.SetColumn(imagen, 0);
                card.Children.Add(imagen);

                var nombre = new Label
                {
                    Margin = new Thickness(5.0, 0.0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 15
                };
                nombre.SetBinding(Label.TextProperty, new Binding("NombreProducto"));
                // SetDynamicResource makes the text color follow later changes to "BaseTextColor";
                // a one-time lookup would keep the old color.
                nombre.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
                Grid.SetRow(nombre, 0);
                Grid.SetColumn(nombre, 1);
                card.Children.Add(nombre);

                // TailTruncation keeps a long warehouse text from wrapping and pushing the rows
                // below it down.
                var almacen = new Label
                {
                    Margin = new Thickness(5.0, 0.0),
                    FontAttributes = FontAttributes.Italic,
                    FontSize = 15,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                almacen.SetBinding(Label.TextProperty, new Binding("AlmacenString"));
                almacen.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
                Grid.SetRow(almacen, 1);
                Grid.SetColumn(almacen, 1);
                card.Children.Add(almacen);

                var existencia = new Label
                {
                    Margin = new Thickness(5.0, 0.0),
                    FontAttributes = FontAttributes.Italic,
                    FontSize = 15
                };
                existencia.SetBinding(Label.TextProperty, new Binding("Existencia"));
                existencia.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
                Grid.SetRow(existencia, 2);
                Grid.SetColumn(existencia, 1);
                card.Children.Add(existencia);

                var precio = new Label
                {
                    Margin = new Thickness(5.0, 0.0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.End
                };
                // "$" is a literal in this custom format, and two decimals are forced: 12.5
                // becomes "$12.50". This label sets no dynamic text color.
                precio.SetBinding(Label.TextProperty, new Binding("Precio", stringFormat: "{0:$0.00}"));
                Grid.SetRow(precio, 3);
                Grid.SetColumn(precio, 1);
                card.Children.Add(precio);

                // Wrapping the grid in a ViewCell lets the list use it as a row.
                return new ViewCell { View = card };
            }
        }
    }
}
