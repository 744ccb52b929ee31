using VelvoTec.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductosInventarioPage : ContentPage {
        public ProductosInventarioPage() {
            InitializeComponent();
        }

        protected override void OnAppearing() {
            if (BindingContext != null) {
                if(BindingContext is ProductosInventarioModel producto) {
                    producto.Init();
                }
            }
            base.OnAppearing();
        }
    }
}
