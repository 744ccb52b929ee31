using System.Linq;
using VelvoTec.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    /// <summary>
    /// The provider's notifications, a page at a time: the next page loads when the last row
    /// shows, while pages remain.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificacionesPage : ContentPage
    {
        private readonly NotificacionesViewModel _vm;

        public NotificacionesPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new NotificacionesViewModel();
            BindingContext = _vm;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            _vm.Pagina = 0;
            await _vm.Buscar();
        }

        private async void ListView_OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (e.Item == _vm.Notificaciones.LastOrDefault() && _vm.Pagina < _vm.TotalPages)
                await _vm.Buscar();
        }
    }
}
