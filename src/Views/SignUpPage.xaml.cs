/*
 * Code-behind for a sign-up page. The constructor creates a SignUpViewModel, makes it the binding
 * context, and then wires up tap handlers. Taps on the avatar and on three photo layouts show a
 * localized camera-or-gallery sheet and pass a slot index from 0 to 3 to the view model. Taps on
 * the seven day badges flip a page-local flag, animate a colour swap, and copy the new value into
 * the matching availability flag on _vm.User. The bank picker copies the chosen item text into
 * _vm.User.Banco. Every handler reads and writes through the single _vm instance, so _vm.User must
 * be non-null by the time the user taps.
 */
using VelvoTec.Helpers;
using System;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPage : ContentPage
    {
        /// <summary>
        /// Each flag records whether its day badge is shown as selected. All seven start false, so
        /// the first tap on a day always takes the "select" branch and sets the User flag to true,
        /// whatever value User held before.
        /// </summary>
        bool Lunes;
        bool Martes;
        bool Miercoles;
        bool Jueves;
        bool Viernes;
        bool Sabado;
        bool Domingo;

        /// <summary>
        /// This is created once in the constructor and captured by every handler. Replacing it
        /// later would leave BindingContext pointing at the old instance.
        /// </summary>
        private ViewModel.SignUpViewModel _vm;
        public SignUpPage()
        {
            InitializeComponent();
            _vm = new ViewModel.SignUpViewModel();

            // The handlers use _vm directly rather than BindingContext. The two stay the same
            // object only because both are assigned here.
            BindingContext = _vm;
           
            // This must run after InitializeComponent, because the named elements such as avatar,
            // GLunes and PickerBanco are assigned there and would still be null before it.
            SetGestureRecognizers();
        }

        public void SetGestureRecognizers()
        {
            // The resource manager and the culture are read once, here, and captured by every tap
            // closure below. Those handlers therefore keep using the culture that was current when
            // the page was built.
            var resmgr = new System.Resources.ResourceManager(
            "VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);

            var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

            avatar.GestureRecognizers.Add(new TapGestureRecognizer(async (view) =>
            {
                // DisplayActionSheet returns the text of the button tapped, the cancel text, or
                // null when dismissed. The result is compared against the same localized strings,
                // so both sides come from the same resmgr and ci. Cancel or dismissal matches
                // neither branch and does nothing.
                var action = await DisplayActionSheet(resmgr.GetString("SeleccioneFoto", ci), resmgr.GetString("Cancelar", ci), null, resmgr.GetString("Camara", ci), resmgr.GetString("Galeria", ci));

                if (action == resmgr.GetString("Camara", ci))
                {
                    // Slot 0 is the avatar. LayoutPhoto1 to LayoutPhoto3 use slots 1 to 3.
                    _vm.TakePicture(0);
                }

                if (action == resmgr.GetString("Galeria", ci))
                {
                    _vm.PickPicture(0);
                }

            }));

            
            GLunes.GestureRecognizers.Add(new TapGestureRecognizer(async (view) =>
            {
                // The toggle runs in four steps: fade out over 300 ms, swap the colours while the
                // badge is invisible, fade back in over 300 ms, then commit the state. The local
                // flag only changes after both awaited fades finish, about 600 ms after the tap. A
                // second tap inside that window still sees the old value and runs the same branch.
                if(!Lunes)
                {
                    // The label fade is not awaited, so it runs alongside the badge fade. Awaiting
                    // only the badge fade is what holds the colour swap until both have finished
                    // fading out.
                    LbLunes.FadeTo(0, 300, null);
                    await BgLunes.FadeTo(0, 300, null);
                    BgLunes.BadgeBackgroundColor = Color.FromHex("#194F9E");
                    LbLunes.TextColor = Color.White;
                    LbLunes.FadeTo(1, 300, null);
                    await BgLunes.FadeTo(1, 300, null);
                    // The User flag and the local flag are set together. This keeps the on-screen
                    // badge and the value sent with the sign-up in step.
                    _vm.User.LunesDisponible = true;
                    Lunes = true;
                }
                else
                {
                    LbLunes.FadeTo(0, 300, null);
                    await BgLunes.FadeTo(0, 300, null);
                    // Deselecting restores a white badge with black text, the inverse of the
                    // selected blue badge with white text.
                    BgLunes.BadgeBackgroundColor = Color.White;
                    LbLunes.TextColor = Color.Black;
                    LbLunes.FadeTo(1, 300, null);
                    await BgLunes.FadeTo(1, 300, null);
                    _vm.User.LunesDisponible = false;
                    Lunes = false;
                }
                    
            }));

            // This uses the same toggle sequence as Monday, bound to MartesDisponible and the
            // Martes flag.
            GMartes.GestureRecognizers.Add(new TapGestureRecognizer(async (view) =>
            {
                if (!Martes)
                {
                    LbMartes.FadeTo(0, 300, null);
                    await BgMartes.FadeTo(0, 300, null);
                    BgMartes.BadgeBackgroundColor = Color.FromHex("#194F9E");
                    LbMartes.TextColor = Color.White;
                    LbMartes.FadeTo(1, 300, null);
                    await BgMartes.FadeTo(1, 300, null);
                    _vm.User.MartesDisponible = true;
                    Martes = true;
                }
                else
                {
                    LbMartes.FadeTo(0, 300, null);
                    await BgMartes.FadeTo(0, 300, null);
                    BgMartes.BadgeBackgroundColor = Color.White;
                    LbMartes.TextColor = Color.Black;
                    LbMartes.FadeTo(1, 300, null);
                    await BgMartes.FadeTo(1, 300, null);
                    _vm.User.MartesDisponible = false;
                    Martes = false;
                }

            }));

            // This is the same toggle, bound to MiercolesDisponible. Each day keeps its own flag,
            // so days toggle independently.
            GMiercoles.GestureRecognizers.Add(new TapGestureRecognizer(async (view) =>
            {
                if (!Miercoles)
                {
                    LbMiercoles.FadeTo(0, 300, null);
                    await BgMiercoles.FadeTo(0, 300, null);
                    BgMiercoles.BadgeBackgroundColor = Color.FromHex("#194F9E");
                    LbMiercoles.TextColor = Color.White;
                    LbMiercoles.FadeTo(1, 300, null);
                    await BgMiercoles.FadeTo(1, 300, null);
                    _vm.User.MiercolesDisponible = true;
                    Miercoles = true;
                }
                else
                {
                    LbMiercoles.FadeTo(0, 300, null);
                    await BgMiercoles.FadeTo(0, 300, null);
                    BgMiercoles.BadgeBackgroundColor = Color.White;
                    LbMiercoles.TextColor = Color.Black;
                    LbMiercoles.FadeTo(1, 300, null);
                    await BgMiercoles.FadeTo(1, 300, null);
                    _vm.User.MiercolesDisponible = false;
                    Miercoles = false;
                }

            }));

            // This is the same toggle for JuevesDisponible.
            GJueves.GestureRecognizers.Add(new TapGestureRecognizer(async (view) =>
            {
                if (!Jueves)
                {
                    LbJueves.FadeTo(0, 300, null);
                    await BgJueves.FadeTo(0, 300, null);
                    BgJueves.BadgeBackgroundColor = Color.FromHex("#194F9E");
                    LbJueves.TextColor = Color.White;
                    LbJueves.FadeTo(1, 300, null);
                    await BgJueves.FadeTo(1, 300, null);
                    _vm.User.JuevesDisponible = true;
                    Jueves = true;
                }
                else
                {
                    LbJueves.FadeTo(0, 300, null);
                    await BgJueves.FadeTo(0, 300, null);
                    BgJueves.BadgeBackgroundColor = Color.White;
                    LbJueves.TextColor = Color.Black;
                    LbJueves.FadeTo(1, 300, null);
                    await BgJueves.FadeTo(1, 300, null);
                    _vm.User.JuevesDisponible = false;
                    Jueves = false;
                }

            }));

            // This is the same toggle for ViernesDisponible.
            GViernes.GestureRecognizers.Add(new TapGestureRecognizer(async (view) =>
            {
                if (!Viernes)
                {
                    LbViernes.FadeTo(0, 300, null);
                    await BgViernes.FadeTo(0, 300, null);
                    BgViernes.BadgeBackgroundColor = Color.FromHex("#194F9E");
                    LbViernes.TextColor = Color.White;
                    LbViernes.FadeTo(1, 300, null);
                    await BgViernes.FadeTo(1, 300, null);
                    _vm.User.ViernesDisponible = true;
                    Viernes = true;
                }
                else
                {
                    LbViernes.FadeTo(0, 300, null);
                    await BgViernes.FadeTo(0, 300, null);
                    BgViernes.BadgeBackgroundColor = Color.White;
                    LbViernes.TextColor = Color.Black;
                    LbViernes.FadeTo(1, 300, null);
                    await BgViernes.FadeTo(1, 300, null);
                    _vm.User.ViernesDisponible = false;
                    Viernes = false;
                }

            }));

            // This is the same toggle for SabadoDisponible.
            GSabado.GestureRecognizers.Add(new TapGestureRecognizer(async (view) =>
            {
                if (!Sabado)
                {
                    LbSabado.FadeTo(0, 300, null);
                    await BgSabado.FadeTo(0, 300, null);
                    BgSabado.BadgeBackgroundColor = Color.FromHex("#194F9E");
                    LbSabado.TextColor = Color.White;
                    LbSabado.FadeTo(1, 300, null);
                    await BgSabado.FadeTo(1, 300, null);
                    _vm.User.SabadoDisponible = true;
                    Sabado = true;
                }
                else
                {
                    LbSabado.FadeTo(0, 300, null);
                    await BgSabado.FadeTo(0, 300, null);
                    BgSabado.BadgeBackgroundColor = Color.White;
                    LbSabado.TextColor = Color.Black;
                    LbSabado.FadeTo(1, 300, null);
                    await BgSabado.FadeTo(1, 300, null);
                    _vm.User.SabadoDisponible = false;
                    Sabado = false;
                }

            }));

            // This is the same toggle for DomingoDisponible.
            GDomingo.GestureRecognizers.Add(new TapGestureRecognizer(async (view) =>
            {
                if (!Domingo)
                {
                    LbDomingo.FadeTo(0, 300, null);
                    await BgDomingo.FadeTo(0, 300, null);
                    BgDomingo.BadgeBackgroundColor = Color.FromHex("#194F9E");
                    LbDomingo.TextColor = Color.White;
                    LbDomingo.FadeTo(1, 300, null);
                    await BgDomingo.FadeTo(1, 300, null);
                    _vm.User.DomingoDisponible = true;
                    Domingo = true;
                }
                else
                {
                    LbDomingo.FadeTo(0, 300, null);
                    await BgDomingo.FadeTo(0, 300, null);
                    BgDomingo.BadgeBackgroundColor = Color.White;
                    LbDomingo.TextColor = Color.Black;
                    LbDomingo.FadeTo(1, 300, null);
                    await BgDomingo.FadeTo(1, 300, null);
                    _vm.User.DomingoDisponible = false;
                    Domingo = false;
                }

            }));

            // The photo slots repeat the avatar flow with the slot index changed. Tapping one
            // while it already holds a picture still sends the same index again.
            LayoutPhoto1.GestureRecognizers.Add(new TapGestureRecognizer(async (view) =>
            {
                var action = await DisplayActionSheet(resmgr.GetString("SeleccioneFoto", ci), resmgr.GetString("Cancelar", ci), null, resmgr.GetString("Camara", ci), resmgr.GetString("Galeria", ci));

                if (action == resmgr.GetString("Camara", ci))
                {
                    _vm.TakePicture(1);
                }

                if (action == resmgr.GetString("Galeria", ci))
                {
                    _vm.PickPicture(1);
                }

            }));

            // Slot 2.
            LayoutPhoto2.GestureRecognizers.Add(new TapGestureRecognizer(async (view) =>
            {
                var action = await DisplayActionSheet(resmgr.GetString("SeleccioneFoto", ci), resmgr.GetString("Cancelar", ci), null, resmgr.GetString("Camara", ci), resmgr.GetString("Galeria", ci));

                if (action == resmgr.GetString("Camara", ci))
                {
                    _vm.TakePicture(2);
                }

                if (action == resmgr.GetString("Galeria", ci))
                {
                    _vm.PickPicture(2);
                }

            }));

            // Slot 3.
            LayoutPhoto3.GestureRecognizers.Add(new TapGestureRecognizer(async (view) =>
            {
                var action = await DisplayActionSheet(resmgr.GetString("SeleccioneFoto", ci), resmgr.GetString("Cancelar", ci), null, resmgr.GetString("Camara", ci), resmgr.GetString("Galeria", ci));

                if (action == resmgr.GetString("Camara", ci))
                {
                    _vm.TakePicture(3);
                }

                if (action == resmgr.GetString("Galeria", ci))
                {
                    _vm.PickPicture(3);
                }

            }));

            // RuntimePlatform is compared as a plain string. On iOS a top padding of 30 is
            // applied. Other platforms keep the default padding.
            if (Device.RuntimePlatform == "iOS")
            {
                Padding = new Thickness(0, 30, 0, 0);
            }


        }

        /// <summary>
        /// The button handler targets slot 1, the same slot as tapping LayoutPhoto1. It builds its
        /// own resource manager and reads the culture at click time, so it follows the current
        /// culture rather than the one captured at setup.
        /// </summary>
        async void BtnAddImages_OnClicked(object sender, EventArgs e)
        {
            var resmgr = new System.Resources.ResourceManager(
            "VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);

            var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

            var action = await DisplayActionSheet(resmgr.GetString("SeleccioneFoto", ci), resmgr.GetString("Cancelar", ci), null, resmgr.GetString("Camara", ci), resmgr.GetString("Galeria", ci));

            if (action == resmgr.GetString("Camara", ci))
            {
                // With index 1, a camera capture here and one from LayoutPhoto1 both go to the
                // same slot.
                _vm.TakePicture(1);
            }

            if (action == resmgr.GetString("Galeria", ci))
            {
                _vm.PickPicture(1);
            }
        }

        void PickerBanco_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Items is indexed directly with SelectedIndex. Picker reports -1 when nothing is
            // selected, and indexing the list with -1 throws, so this line needs a real selection
            // when the event fires. For example, choosing the third bank sets SelectedIndex to 2,
            // and Banco receives that item's text.
            _vm.User.Banco = PickerBanco.Items[PickerBanco.SelectedIndex];
        }
    }
}
