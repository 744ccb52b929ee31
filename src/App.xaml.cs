/*
 * Every switch of screen builds new pages and replaces MainPage, so state held by the old pages is
 * dropped; the handlers wired here are the only links between the pages and this class.
 */
using VelvoTec.Helpers;
using VelvoTec.Views;
using Xamarin.Forms;

namespace VelvoTec
{
    /// <summary>
    /// Starts at the sign-in page; a confirmed sign-in leads to the main tabs, registering to the
    /// sign-up page, and a finished sign-up or a sign-out back to the sign-in page.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            // Subscribed before the first page is shown; any App that sends "RegistroCompletado"
            // sends the user back to a fresh sign-in page.
            MessagingCenter.Subscribe<App>(this, "RegistroCompletado", app => MainPage = CreateLoginPage());
            MainPage = CreateLoginPage();
        }

        private Page CreateLoginPage()
        {
            var loginPage = new LoginPage();
            // Confirmado is read when the event fires, not when the page is built, so the flag set
            // during sign-in decides between the tabs and sign-up.
            loginPage.LoginConfirmado += (sender, e) =>
                MainPage = Settings.Confirmado ? CreateMainPage() : new SignUpPage();
            return loginPage;
        }

        private Page CreateMainPage()
        {
            var perfilPage = new PerfilPage();
            perfilPage.CerrarSesion += (sender, e) => MainPage = CreateLoginPage();

            var tabs = new TabbedPage();
            // This title is used as written; the other three go through Translate.
            tabs.Children.Add(CreateTab(new SolicitudesPage(), "Solicitudes"));
            tabs.Children.Add(CreateTab(new ServiciosPage(), Translate("Servicios")));
            tabs.Children.Add(CreateTab(new NotificacionesPage(), Translate("Notificacion")));
            tabs.Children.Add(CreateTab(perfilPage, Translate("Perfil")));
            return tabs;
        }

        private static Page CreateTab(Page page, string title)
        {
            var navigationPage = NavigationPageHelper.Create(page);
            navigationPage.Title = title;
            return navigationPage;
        }

        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
