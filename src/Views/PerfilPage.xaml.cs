/*
 * Profile page that binds a sample list to a view model and shows the app version. Picking a list
 * entry either pushes a new page created from the entry's page type or, for the log-out entry,
 * asks for confirmation, logs out and raises CerrarSesion for whoever subscribed. The switch saves
 * the urgent-orders flag locally and then posts it.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using VelvoTec.Helpers;
using VelvoTec.Models;
using VelvoTec.Resources;
using VelvoTec.ViewModel;
using Plugin.Multilingual;
using Plugin.VersionTracking;
using Plugin.VersionTracking.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PerfilPage
    {
        private readonly SamplesViewModel _vm;
        
        public PerfilPage()
        {
            InitializeComponent();
            _vm = new SamplesViewModel();
            BindingContext = _vm;

            IVersionTracking tracker = CrossVersionTracking.Current;
            LabelVersion.Text = "v" + tracker.CurrentVersion;

            if (Device.RuntimePlatform == Device.iOS)
                Padding = new Thickness(0, 30, 0, 0);
        }

        async void SampleListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Strings are read with the plugin's current culture, so the alert follows the
            // language chosen in the app.
            ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources",typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

            Sample sample = sampleListView.SelectedItem as Sample;
            if (sample is null) return;

            if (sample.PageType == typeof(CerrarSesionPage))
            {
                var answer = await DisplayAlert(resmgr.GetString("CerrarSesion",ci), resmgr.GetString("CerrarSesionPregunta",ci), resmgr.GetString("Si",ci), resmgr.GetString("No",ci));

                if(answer)
                {
                    LoginModel model = new LoginModel();
                    await model.LogOutAsync();
                    // Raised only after LogOutAsync finishes, so subscribers see the session
                    // already closed.
                    OnCerrarSesion();
                }
            }
            else
            {
                // Activator needs a public parameterless constructor on PageType and throws
                // without one.
                Page page = Activator.CreateInstance(sample.PageType) as Page;
                await Navigation.PushAsync(page);
            }

            // Clearing the selection lets the same entry be tapped again; the handler fires again
            // with a null item and returns at the null check.
            sampleListView.SelectedItem = null;
        }

        public event EventHandler CerrarSesion;

        protected virtual void OnCerrarSesion()
        {
            CerrarSesion?.Invoke(this, EventArgs.Empty);
        }

        async void SwitchEstado_OnToggled(object sender, ToggledEventArgs e)
        {
            // Saved before the post, so the local value is kept even if the post fails.
            Settings.PedidosUrgentes = e.Value;

            PedidoUrgenteModel model = new PedidoUrgenteModel();
            await model.PostAsync(e.Value);
        }
    }
}
