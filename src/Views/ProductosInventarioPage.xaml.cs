/*
 * Builds the inventory page's visual tree in code: a header, a warehouse picker, a search box with
 * a button, a product list and a loading overlay. It also builds a hidden product popup, stacked
 * above everything in an AbsoluteLayout. The controls bind to the binding context's Almacenes,
 * AlmacenSelected, Productos, IsLoading and Producto properties, so the popup shows whatever
 * Producto currently holds. Small static helpers translate keys and build the repeated labels and
 * row stacks.
 */
using VelvoTec.Helpers;
using VelvoTec.Models;
using VelvoTec.Views.Common;
using System;
using Xamarin.Forms;

namespace VelvoTec.Views
{
    public partial class ProductosInventarioPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent assigns these four fields, so they are null until it runs.
        /// </summary>
        private Picker AlmacenesPicker;
        private Entry EntryBusqueda;
        /// <summary>
        /// It starts hidden and, once shown, covers the whole page as a translucent overlay,
        /// because it is added to rootLayout after mainGrid.
        /// </summary>
        private ContentView CvProducto;
        private Entry TxtCantidadAgregar;

        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = Color.FromHex("#11000000");

            var rootLayout = new AbsoluteLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var mainGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            AbsoluteLayout.SetLayoutBounds(mainGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);

            var topBar = new Image
            {
                Margin = new Thickness(0, -50, 0, 0),
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "top_bar.png",
                HeightRequest = 100,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(topBar, 0);
            mainGrid.Children.Add(topBar);

            var navegacion = new MainLabelNavigation
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(navegacion, 0);
            navegacion.SetValue(MainLabelNavigation.IsVisibleMenuProperty, false);
            navegacion.LabelText = Translate("Inventario");
            mainGrid.Children.Add(navegacion);

            var contentGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(contentGrid, 1);

            var filtrosStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(filtrosStack, 0);

            var almacenGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            var almacenLabel = CreateFiltroLabel("Almacen");
            Grid.SetColumn(almacenLabel, 0);
            almacenGrid.Children.Add(almacenLabel);

            AlmacenesPicker = new Picker
            {
                StyleId = "AlmacenesPicker",
                Title = Translate("SeleccioneAlmacen"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemDisplayBinding = new Binding("Nombre"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(AlmacenesPicker, 1);
            AlmacenesPicker.SetBinding(Picker.ItemsSourceProperty, "Almacenes");
            AlmacenesPicker.SetBinding(Picker.SelectedItemProperty, "AlmacenSelected");
            almacenGrid.Children.Add(AlmacenesPicker);
            filtrosStack.Children.Add(almacenGrid);

            var busquedaGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            var busquedaLabel = CreateFiltroLabel("Busqueda");
            Grid.SetColumn(busquedaLabel, 0);
            busquedaGrid.Children.Add(busquedaLabel);

            EntryBusqueda = new Entry
            {
                StyleId = "EntryBusqueda",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(EntryBusqueda, 1);
            busquedaGrid.Children.Add(EntryBusqueda);
            filtrosStack.Children.Add(busquedaGrid);

            var buscarButton = new GradientButton
            {
                Margin = new Thickness(5, 0, 5, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            buscarButton.SetValue(GradientButton.ButtonTypeProperty, GradientButtonType.Light);
            buscarButton.Clicked += GradientButton_OnClicked;
            buscarButton.Text = Translate("Buscar");
            filtrosStack.Children.Add(buscarButton);
            contentGrid.Children.Add(filtrosStack);

            var productosList = new ListView(ListViewCachingStrategy.RetainElement)
            {
                HasUnevenRows = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(LoadProductoTemplate)
            };
            Grid.SetRow(productosList, 1);
            productosList.ItemTapped += ListView_OnItemTapped;
            productosList.SetBinding(ListView.ItemsSourceProperty, "Productos");
            contentGrid.Children.Add(productosList);
            mainGrid.Children.Add(contentGrid);

            var activityIndicator = new CustomActivityIndicator
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(activityIndicator, 0);
            Grid.SetRowSpan(activityIndicator, 2);
            activityIndicator.SetBinding(IsVisibleProperty, "IsLoading");
            mainGrid.Children.Add(activityIndicator);
            rootLayout.Children.Add(mainGrid);

            CvProducto = new ContentView
            {
                StyleId = "CvProducto",
                Padding = new Thickness(10, 0),
                BackgroundColor = Color.FromHex("#C0808080"),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(CvProducto, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(CvProducto, AbsoluteLayoutFlags.All);

            var popupStack = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var popupContent = new StackLayout
            {
                BackgroundColor = Color.FromHex("#11000000"),
                Orientation = StackOrientation.Vertical
            };

            var headerGrid = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["BorderTextColor"],
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            headerGrid.Children.Add(new Image
            {
                Margin = new Thickness(0, 0, 0, 0),
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "top_bar.png",
                VerticalOptions = LayoutOptions.Start
            });
            headerGrid.Children.Add(new Label
            {
                Margin = new Thickness(10),
                FontSize = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate("AgregarCotizacion"),
                TextColor = Color.White
            });
            popupContent.Children.Add(headerGrid);

            var detalleGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            for (int i = 0; i < 6; i++)
            {
                detalleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            var productoStack = CreateDetalleStack(0);
            productoStack.Children.Add(CreateCampoLabel("Producto"));
            productoStack.Children.Add(CreateValorLabel(15, FontAttributes.None, new Binding("Producto.NombreProducto")));
            detalleGrid.Children.Add(productoStack);

            var descripcionStack = CreateDetalleStack(1);
            descripcionStack.Children.Add(CreateCampoLabel("Descripcion"));
            descripcionStack.Children.Add(CreateValorLabel(14, FontAttributes.Italic, new Binding("Producto.DescripcionProducto")));
            detalleGrid.Children.Add(descripcionStack);

            var existenciaStack = CreateDetalleStack(2);
            existenciaStack.Children.Add(CreateCampoLabel("Existencia"));
            existenciaStack.Children.Add(CreateValorLabel(13, FontAttributes.None, new Binding("Producto.ExistenciaDetalle")));
            detalleGrid.Children.Add(existenciaStack);

            var precioStack = CreateDetalleStack(3);
            precioStack.Children.Add(CreateCampoLabel("Precio"));
            precioStack.Children.Add(CreateValorLabel(14, FontAttributes.None, new Binding("Producto.Precio", stringFormat: "{0:$0.00}")));
            detalleGrid.Children.Add(precioStack);

            var cantidadStack = CreateDetalleStack(4);
            cantidadStack.Children.Add(CreateCampoLabel("AgregarCotizacion"));
            var cantidadGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            TxtCantidadAgregar = new Entry
            {
                StyleId = "TxtCantidadAgregar",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(TxtCantidadAgregar, 0);
            cantidadGrid.Children.Add(TxtCantidadAgregar);

            var unidadLabel = new Label
            {
                FontSize = 12,
                TextColor = (Color)Application.Current.Resources["BaseTextColor"],
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(unidadLabel, 1);
            unidadLabel.SetBinding(Label.TextProperty, "Producto.UnidadMedida");
            cantidadGrid.Children.Add(unidadLabel);
            cantidadStack.Children.Add(cantidadGrid);
            detalleGrid.Children.Add(cantidadStack);

            var botonesStack = new StackLayout
            {
                Margin = new Thickness(10, 10, 10, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(botonesStack, 5);

            var cancelarButton = new GradientButton();
            cancelarButton.SetValue(GradientButton.ButtonTypeProperty, GradientButtonType.Light);
            cancelarButton.Clicked += ClosePopupButton_OnClicked;
            cancelarButton.Text = Translate("CANCELAR");
            botonesStack.Children.Add(cancelarButton);

            var agregarButton = new GradientButton();
            agregarButton.SetValue(GradientButton.ButtonTypeProperty, GradientButtonType.Accent);
            agregarButton.Clicked += AgregarButton_OnClicked;
            agregarButton.Text = Translate("AGREGAR");
            botonesStack.Children.Add(agregarButton);
            detalleGrid.Children.Add(botonesStack);

            popupContent.Children.Add(detalleGrid);
            popupStack.Children.Add(popupContent);
            CvProducto.Content = popupStack;
            rootLayout.Children.Add(CvProducto);

            Content = rootLayout;
        }

        private static string Translate(string key)
        {
            // Runs the markup extension outside XAML, so controls built in code get the same
            // localized text as XAML would.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static Label CreateFiltroLabel(string key)
        {
            var label = new Label
            {
                Margin = new Thickness(10, 10, 10, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = Translate(key),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Uses a dynamic resource so the color follows later changes to BorderTextColor,
            // unlike the one-time Resources lookup used for the popup header.
            label.SetDynamicResource(Label.TextColorProperty, "BorderTextColor");
            return label;
        }

        private static StackLayout CreateDetalleStack(int row)
        {
            var stack = new StackLayout
            {
                Margin = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The row must be one of detalleGrid's six Auto rows; rows 0 to 4 hold the fields and
            // row 5 holds the buttons.
            Grid.SetRow(stack, row);
            return stack;
        }

        private static Label CreateCampoLabel(string key)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 13,
                Text = Translate(key)
            };
            label.SetDynamicResource(Label.TextColorProperty, "BorderTextColor");
            return label;
        }

        private static Label CreateValorLabel(double fontSize, FontAttributes attributes, BindingBase textBinding)
        {
            var label = new Label
            {
                FontAttributes = attributes,
                FontSize = fontSize,
                HorizontalTextAlignment = TextAlignment.Start
            };
            // Takes any BindingBase so callers can add a StringFormat; a price of 12.5 shows as
            // $12.50.
            label.SetBinding(Label.TextProperty, textBinding);
            label.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
            return label;
        }
    }
}
