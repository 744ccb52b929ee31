/*
 * Shows a summary for one service: the view model is built from the service id and bound to the
 * page, and the materials list gets its header, item and footer templates. When the view model
 * sets Close to true, the page broadcasts a ServicioTerminado message and pops itself off the
 * navigation stack.
 */
using VelvoTec.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResumenServicioPage : ContentPage
    {
        ResumenServicioViewModel viewModel;

        public ResumenServicioPage(long idServicio)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // Runs after InitializeComponent, because the named list and its template resources
            // exist only once the XAML has loaded.
            ListViewMateriales.HeaderTemplate = new DataTemplate(LoadDataTemplate);
            ListViewMateriales.ItemTemplate = MaterialesItemTemplate;
            ListViewMateriales.FooterTemplate = TerminarServicioTemplate;
            viewModel = new ResumenServicioViewModel(idServicio);
            viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            BindingContext = viewModel;

            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = new Thickness(0, 30, 0, 0);
            }
        }

        private async void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Close")
            {
                // A change of Close to false is ignored, so the page stays open.
                if (viewModel.Close == true)
                {
                    MessagingCenter.Send<ResumenServicioPage, bool>(this, "ServicioTerminado", true);

                    await Navigation.PopAsync();
                }
            }
        }

        void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Taps only forward to the view model, which does the picture capture.
            viewModel.TakePicture();
        }
    }
}
