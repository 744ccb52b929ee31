/*
 * Supplies two list templates for the service summary page: each materials row is a ViewCell
 * around a materials item view, and the footer is a horizontal layout holding an accent gradient
 * button bound to TerminarServicioCommand.
 */
using VelvoTec.Helpers;
using VelvoTec.Views.Common;
using VelvoTec.Views.Templates;
using Xamarin.Forms;

namespace VelvoTec.Views
{
    public partial class ResumenServicioPage : ContentPage
    {
        /// <summary>
        /// The expression-bodied property builds a new DataTemplate on every read.
        /// </summary>
        private DataTemplate MaterialesItemTemplate => new DataTemplate(() =>
            new ViewCell
            {
                View = new ResumenMaterialesItemTemplate()
            });

        private DataTemplate TerminarServicioTemplate => new DataTemplate(() =>
        {
            var terminarButton = new GradientButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            terminarButton.SetValue(GradientButton.ButtonTypeProperty, GradientButtonType.Accent);
            // The binding resolves against the footer's BindingContext, which must expose
            // TerminarServicioCommand.
            terminarButton.SetBinding(GradientButton.CommandProperty, new Binding("TerminarServicioCommand"));
            // The label is looked up once, when the template creates its content, and is assigned
            // directly rather than bound.
            terminarButton.Text = (string)new TranslateExtension { Text = "FinalizarServ" }.ProvideValue(null);

            var layout = new StackLayout
            {
                Margin = new Thickness(5, 10, 5, 10),
                Orientation = StackOrientation.Horizontal
            };
            // Row 9 only takes effect if a Grid hosts this layout.
            Grid.SetRow(layout, 9);
            layout.Children.Add(terminarButton);
            return layout;
        });
    }
}
