/*
 * Builds the page in code: a header over two overlapping lists, finished items shown and upcoming
 * hidden, each bound to view-model properties.
 */
using VelvoTec.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelvoTec.Views
{
    public partial class ServiciosPage : ContentPage
    {
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = new Color(0, 0, 0, 0.06666667014360428);
            Title = TranslateText("Servicios");

            var rootGrid = new Grid { RowSpacing = 0 };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var wrapper = new Grid();
            Grid.SetRow(wrapper, 1);
            wrapper.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            wrapper.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var header = new Grid();
            Grid.SetRow(header, 1);
            header.SetDynamicResource(VisualElement.BackgroundColorProperty, "WizardBackgroundColor");
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });

            var serviciosLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 10, 0, 10)
            };
            Grid.SetColumn(serviciosLayout, 1);
            var serviciosLabel = new Label
            {
                Text = TranslateText("Proximos"),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = ResourceColor("WizardCompleteColor")
            };
            serviciosLayout.Children.Add(serviciosLabel);
            header.Children.Add(serviciosLayout);

            var finalizadosLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 10, 0, 10)
            };
            Grid.SetColumn(finalizadosLayout, 2);
            var finalizadosLabel = new Label
            {
                Text = TranslateText("Finalizados"),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = ResourceColor("WizardInclompleteColor")
            };
            finalizadosLayout.Children.Add(finalizadosLabel);
            header.Children.Add(finalizadosLayout);
            wrapper.Children.Add(header);

            var listFinalizados = new Grid();
            Grid.SetRow(listFinalizados, 0);
            var listViewEspera = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                SeparatorVisibility = SeparatorVisibility.None,
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true
            };
            listViewEspera.ItemTapped += ListViewEspera_OnItemTapped;
            listViewEspera.SetBinding(ListView.ItemsSourceProperty, "Finalizados");
            listViewEspera.SetBinding(ListView.IsRefreshingProperty, "IsLoading");
            listViewEspera.SetBinding(ListView.RefreshCommandProperty, "BuscarFinalizadosCommand");
            var finalizadosTemplate = new DataTemplate();
            var finalizadosLoader = new FinalizadosTemplateLoader { root = this };
            ((IDataTemplate)finalizadosTemplate).LoadTemplate = finalizadosLoader.LoadDataTemplate;
            listViewEspera.ItemTemplate = finalizadosTemplate;
            listFinalizados.Children.Add(listViewEspera);

            var labelListFinalizados = new Label
            {
                Text = TranslateText("NoServiciosFinalizados"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = ResourceColor("BaseTextColor")
            };
            listFinalizados.Children.Add(labelListFinalizados);
            wrapper.Children.Add(listFinalizados);

            var listaServicios = new Grid { IsVisible = false };
            Grid.SetRow(listaServicios, 0);
            var listView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                SeparatorVisibility = SeparatorVisibility.None,
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true
            };
            listView.SetBinding(ListView.ItemsSourceProperty, "Servicios");
            listView.SetBinding(ListView.IsRefreshingProperty, "IsLoading", BindingMode.TwoWay);
            listView.SetBinding(ListView.RefreshCommandProperty, "BuscarServiciosCommand");
            listView.ItemTapped += ListView_OnItemTapped;
            var serviciosTemplate = new DataTemplate();
            var serviciosLoader = new ServiciosTemplateLoader { root = this };
            ((IDataTemplate)serviciosTemplate).LoadTemplate = serviciosLoader.LoadDataTemplate;
            listView.ItemTemplate = serviciosTemplate;
            listaServicios.Children.Add(listView);

            var labelListServicios = new Label
            {
                Text = TranslateText("NoServicios"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = ResourceColor("BaseTextColor")
            };
            listaServicios.Children.Add(labelListServicios);
            wrapper.Children.Add(listaServicios);
            rootGrid.Children.Add(wrapper);

            this.Wrapper = wrapper;
            this.ServiciosLayout = serviciosLayout;
            this.ServiciosLabel = serviciosLabel;
            this.FinalizadosLayout = finalizadosLayout;
            this.FinalizadosLabel = finalizadosLabel;
            this.ListFinalizados = listFinalizados;
            this.ListViewEspera = listViewEspera;
            this.LabelListFinalizados = labelListFinalizados;
            this.ListaServicios = listaServicios;
            this.LabelListServicios = labelListServicios;

            Content = rootGrid;
        }

        private static string TranslateText(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static Color ResourceColor(string key)
        {
            // The cast fails unless the resource exists and holds a Color.
            return (Color)Application.Current.Resources[key];
        }
    }
}
