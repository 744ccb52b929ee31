/*
 * Lays out a bound material in one horizontal row: description, quantity and formatted amount, all
 * in the BaseTextColor theme colour.
 */
using Xamarin.Forms;

namespace VelvoTec.Views.Templates
{
    /// <summary>
    /// A material row of the service summary: description, quantity and amount.
    /// </summary>
    public class ResumenMaterialesItemTemplate : ContentView
    {
        public ResumenMaterialesItemTemplate()
        {
            // The description takes the free width and is cut with an ellipsis, so quantity and
            // amount stay in view.
            var descripcion = new Label { FontSize = 14, LineBreakMode = LineBreakMode.TailTruncation, HorizontalOptions = LayoutOptions.StartAndExpand };
            descripcion.SetBinding(Label.TextProperty, "Descripcion");
            descripcion.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");

            var cantidad = new Label { FontSize = 13, Opacity = 0.7 };
            cantidad.SetBinding(Label.TextProperty, "TextCantidad");
            cantidad.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");

            var importe = new Label { FontSize = 13, HorizontalTextAlignment = TextAlignment.End };
            // The custom format puts a literal dollar sign before two decimals: an Importe of 12.5
            // shows as $12.50.
            importe.SetBinding(Label.TextProperty, new Binding("Importe", stringFormat: "{0:$0.00}"));
            importe.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");

            // Ten units of horizontal and five of vertical padding surround the row.
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 5),
                Children = { descripcion, cantidad, importe }
            };
        }
    }
}
