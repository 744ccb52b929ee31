/*
 * Page for adding a new material to a service or editing an existing one, bound to an
 * AddMaterialViewModel that it watches so it can pop itself once Close turns true. Two mutually
 * exclusive switches choose whether the user types the unit price or the total, and the matching
 * text handler derives the other figure from the material's quantity. On save, the parsed total is
 * copied into Material.Importe before the view model's GuardarCommand runs.
 */
using System;
using System.ComponentModel;
using VelvoTec.Entities;
using VelvoTec.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddMaterialPage : ContentPage
    {
        #region Variables

        private AddMaterialViewModel _vm;

        #endregion

        #region Constructores

        /// <summary>
        /// Constructor de la clase.
        /// </summary>
        public AddMaterialPage(long idServicio)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new AddMaterialViewModel(idServicio);
            // Subscribing before BindingContext is set means any later Close change pops the page.
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;

            if (Device.RuntimePlatform == Device.iOS)
            {
                // The 30-unit top inset applies only on iOS; other platforms keep the default
                // padding.
                Padding = new Thickness(0, 30, 0, 0);
            }
        }

        /// <summary>
        /// Constructor de la clase.
        /// </summary>
        public AddMaterialPage(Materiales material)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new AddMaterialViewModel(material);
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;
            Title = "Editar Material";
            LabelNavigation.LabelText = "Editar Material";
            EliminarButton.IsVisible = true;

            // These fields are filled while both switches are off, so the text handlers ignore
            // these assignments and recompute nothing.
            ImporteUnitario.Text = material.TextImporteUnitario;
            ImporteTotal.Text = material.TextImporte;

            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = new Thickness(0, 30, 0, 0);
            }
        }

        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_vm.Close))
            {
                if (_vm.Close)
                {
                    // Reacts only when Close becomes true; a change back to false is ignored.
                    Navigation.PopAsync();
                }
            }
        }

        #endregion

        #region Overrides

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Sent every time the page disappears, not only after a save.
            MessagingCenter.Send(this, "CloseAddMaterial");
        }

        #endregion

        #region Eventos

        private async void SwitchUnitario_OnToggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)  //Unitario
            {
                if (_vm.Material.Cantidad <= 0)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "Primero debe ingresar una cantidad", "Ok");
                    // Resetting the switch fires this handler again with false, which disables the
                    // unit-price entry.
                    SwitchUnitario.IsToggled = false;
                    return;
                }
                ImporteTotal.IsEnabled = false;
                ImporteUnitario.IsEnabled = true;
                // Turning the other switch off runs its handler with false, which disables the
                // total entry, so at most one price field stays editable.
                SwitchTotal.IsToggled = false;
            }
            else
            {
                ImporteUnitario.IsEnabled = false;
            }
        }

        private async void SwitchTotal_OnToggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)  //total
            {
                if (_vm.Material.Cantidad <= 0)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "Primero debe ingresar una cantidad", "Ok");
                    SwitchTotal.IsToggled = false;
                    return;
                }
                ImporteTotal.IsEnabled = true;
                ImporteUnitario.IsEnabled = false;
                SwitchUnitario.IsToggled = false;
            }
            else
            {
                ImporteTotal.IsEnabled = false;
            }
        }

        private void ImporteUnitario_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (SwitchUnitario.IsToggled)
            {
                if (!string.IsNullOrWhiteSpace(e.NewTextValue))
                {

                    if (decimal.TryParse(e.NewTextValue, out decimal unitario))
                    {
                        // For example, a quantity of 4 and a unit price of 2.5 give a total of
                        // 10.0.
                        var total = unitario * _vm.Material.Cantidad;

                        ImporteTotal.Text = Math.Round(total, 2).ToString();
                        // Byte 2 of the decimal's flags word holds its scale on little-endian
                        // devices. With more than two decimals, such as 1.234, the text is
                        // rewritten as 1.23. That re-fires this handler, and with a scale of 2 the
                        // rewrite stops there.
                        if (BitConverter.GetBytes(decimal.GetBits(unitario)[3])[2] > 2)
                            ImporteUnitario.Text = Math.Round(unitario, 2).ToString();
                    }
                    else
                    {
                        // Unparseable input clears both fields rather than leaving a stale total.
                        ImporteTotal.Text = "";
                        ImporteUnitario.Text = "";
                    }
                }
                else
                {
                    ImporteTotal.Text = "";
                    ImporteUnitario.Text = "";
                }
            }  
        }

        private void ImporteTotal_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (SwitchTotal.IsToggled)
            {
                if (!string.IsNullOrWhiteSpace(e.NewTextValue))
                {
                    if (decimal.TryParse(e.NewTextValue, out decimal total))
                    {
                        // A zero quantity yields a unit price of 0 rather than dividing by zero.
                        // The quantity can change after the switch was allowed on.
                        var unitario = _vm.Material.Cantidad == 0 ? 0 : total / _vm.Material.Cantidad;

                        ImporteUnitario.Text = Math.Round(unitario, 2).ToString();
                        if (BitConverter.GetBytes(decimal.GetBits(total)[3])[2] > 2)
                            ImporteTotal.Text = Math.Round(total, 2).ToString();
                    }
                    else
                    {
                        ImporteUnitario.Text = "";
                        ImporteTotal.Text = "";
                    }
                }
                else
                {
                    ImporteUnitario.Text = "";
                    ImporteTotal.Text = "";
                }
            }
        }

        private void GuardarButton_OnClicked(object sender, EventArgs e)
        {
            // The total field is used whichever switch is on. Empty or unparseable text saves an
            // Importe of 0.
            _vm.Material.Importe = decimal.TryParse(ImporteTotal.Text, out var importe) ? importe : 0;
            _vm.GuardarCommand.Execute(null);
        }

        #endregion
    }
}
