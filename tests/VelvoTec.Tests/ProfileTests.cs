/*
 * Covers the profile tab of a signed-in app: its menu, the password change form, the paged
 * notifications list and the About page. Each test checks the screen text and, where the app
 * writes to the API, the matching record in ApiState, read under its lock.
 */
using System;
using System.Linq;
using Xunit;

namespace VelvoTec.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void The_profile_menu_opens_its_pages_shows_the_version_and_stores_urgent_orders()
        {
            using var h = new Harness(signedIn: true);
            h.Phone.Tab(4);
            h.Until("Cambiar Contraseña");
            // The version label comes from the version of the application assembly, cut to
            // major.minor.build.
            Assert.Contains("v1.0.0", h.Screen);
            Assert.Contains("Cerrar Sesión", h.Screen);

            // Number returns the first control at or after the Pedidos urgentes line, which is its
            // switch; the flag must then be set both on the server account and in the local
            // settings.
            h.Phone.Tap(h.Number("Pedidos urgentes"));
            Assert.True(h.Phone.WaitFor(() => h.Cuenta().PedidosUrgentes, TimeSpan.FromSeconds(10)));
            Assert.True(h.Phone.Invoke(() => VelvoTec.Helpers.Settings.PedidosUrgentes));

            h.Phone.TapText("Acerca de");
            Assert.Equal("AboutPage", h.Phone.CurrentPage.GetType().Name);
        }

        [Fact]
        public void Change_password_checks_both_entries_then_saves_and_closes()
        {
            using var h = new Harness(signedIn: true);
            h.Phone.Tab(4);
            h.Phone.TapText("Cambiar Contraseña");
            h.Until("(CAMBIAR CONTRASEÑA)");
            // Each tap reports one failing rule: the length check with an empty form, and a
            // mismatch once only the password is typed.
            h.Phone.TapText("(CAMBIAR CONTRASEÑA)");
            h.Expect("la contraseña debe contener al menos 8 caracteres", "OK");
            h.Phone.TypeInto("Contraseña", "Segura2027");
            h.Phone.TapText("(CAMBIAR CONTRASEÑA)");
            h.Expect("La contraseña no coincide", "OK");
            // A confirmation that differs gets a different message; only matching entries are
            // saved and close the page.
            h.Phone.TypeInto("Confirmar contraseña", "Segura2028");
            h.Phone.TapText("(CAMBIAR CONTRASEÑA)");
            h.Expect("Hubo un error al actualizar la contraseña", "OK");
            h.Phone.TypeInto("Confirmar contraseña", "Segura2027");
            h.Phone.TapText("(CAMBIAR CONTRASEÑA)");
            h.Expect("Se han guardado tus cambios con éxito", "OK");
            h.Until("Acerca de");
            Assert.Equal("Segura2027", h.Cuenta().Password);
        }

        /// <summary>
        /// Counts list rows by their Eliminar context menu, which is one per notification.
        /// </summary>
        static int Filas(string screen) => screen.Split('\n').Count(l => l.Contains("{menu: Eliminar}"));

        [Fact]
        public void Notifications_load_page_by_page_refresh_and_delete_on_the_server()
        {
            using var h = new Harness(signedIn: true);
            h.Phone.Tab(3);
            // 23 rows means every page has loaded; Settle and the second check confirm that no
            // further page is added afterwards.
            Assert.True(h.Phone.WaitFor(() => Filas(h.Phone.Screen()) == 23, TimeSpan.FromSeconds(20)), h.Screen);
            h.Phone.Settle();
            Assert.Equal(23, Filas(h.Screen));

            // The first line with " | " outside the tab bar is the top notification; the control
            // just after its number deletes it, and the server list drops to 22 as well.
            var primera = h.Screen.Split('\n').First(l => l.Contains(" | ") && !l.Contains("tab 1"));
            h.Phone.Tap(h.Number(primera) + 1);
            Assert.True(h.Phone.WaitFor(() => Filas(h.Phone.Screen()) == 22, TimeSpan.FromSeconds(10)));
            lock (h.State.Sync)
                Assert.Equal(22, h.State.Notificaciones.Count);

            // Removing one notification on the server and refreshing shows that the list reloads
            // from the API rather than keeping its own rows.
            lock (h.State.Sync)
                h.State.Notificaciones.RemoveAt(0);
            h.Phone.Refresh();
            Assert.True(h.Phone.WaitFor(() => Filas(h.Phone.Screen()) == 21, TimeSpan.FromSeconds(20)), h.Screen);
        }

        [Fact]
        public void About_shows_the_year_mails_support_and_opens_and_closes_the_web_page()
        {
            using var h = new Harness(signedIn: true);
            h.Phone.Tab(4);
            h.Phone.TapText("Acerca de");
            // The footer uses the current year, so the test builds the expected text at run time.
            Assert.Contains($"{DateTime.Now.Year} ©LorvoMex", h.Screen);
            h.Phone.TapText("info@support.example");
            Assert.Contains("mailto:info@support.example", h.Phone.OpenedUris);

            // The logo opens a web page, and the control on the "<" line returns to About.
            h.Phone.TapText("logo_fenrelor.png");
            Assert.Equal("WebViewPage", h.Phone.CurrentPage.GetType().Name);
            h.Phone.Tap(h.Number("<"));
            Assert.Equal("AboutPage", h.Phone.CurrentPage.GetType().Name);
        }
    }
}
