/*
 * Drives sign-in, password recovery, registration, password reset and sign-out on the phone
 * against a fresh API for each test. Each alert is answered through Harness.Expect, and server
 * accounts are read through Harness.Cuenta. Several tests call Harness.Restart to launch the app
 * again on the same data directory, which shows what the app keeps between launches: a stored
 * session signs in by itself, and a signed-out one does not. Each tap of a submit button raises
 * only one alert, so the tests fill the fields one at a time, in the order the app checks them.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace VelvoTec.Tests
{
    public class AccountTests
    {
        [Fact]
        public void SignIn_checks_the_fields_and_the_server_then_signs_in_again_by_itself()
        {
            using var h = new Harness();
            // With both fields empty the first alert asks for the user, so the email check comes
            // before the password check.
            h.Phone.TapText("(Iniciar sesión)");
            h.Expect("Ingrese usuario", "Aceptar");
            h.Phone.TypeInto("Correo electrónico", Harness.Correo);
            h.Phone.TapText("(Iniciar sesión)");
            h.Expect("Ingrese su contraseña", "Aceptar");
            h.Phone.TypeInto("Contraseña", "otra");
            h.Phone.TapText("(Iniciar sesión)");
            // A wrong password passes the field checks and is turned down with a different alert,
            // which is answered with OK instead of Aceptar.
            h.Expect("Usuario o contraseña incorrectos", "OK");

            h.SignIn(Harness.Correo, Harness.Clave);
            // Restart keeps the data directory, so reaching the Solicitudes tab without typing
            // anything shows that the session was stored and reused.
            h.Restart();
            h.Until("tab 1: Solicitudes");
        }

        [Fact]
        public void A_failed_connection_shows_an_alert()
        {
            using var h = new Harness();
            // Invoke runs the change on the app's thread; it points the app at a loopback port the
            // harness did not start, so sign-in cannot reach the test server.
            h.Phone.Invoke(() => VelvoTec.Helpers.Settings.UrlApi = "http://127.0.0.1:9");
            h.Phone.TypeInto("Correo electrónico", Harness.Correo);
            h.Phone.TypeInto("Contraseña", Harness.Clave);
            h.Phone.TapText("(Iniciar sesión)");
            // An empty expected text matches any message, so only the title is checked; the
            // sign-in button still showing as control 3 means the app stayed on the sign-in page.
            Assert.Equal("Error", h.Expect("", "OK").Title);
            Assert.Contains("[3] (Iniciar sesión)", h.Screen);
        }

        [Fact]
        public void Recover_password_checks_the_address_and_mails_a_code_that_signs_in()
        {
            using var h = new Harness();
            h.Phone.TapText("Olvidé mi contraseña");
            h.Phone.TapText("(ENVIAR)");
            h.Expect("Introduzca el correo asociado a la cuenta", "Aceptar");
            h.Phone.TypeInto("Correo electrónico", "nadie@velvotec.example");
            h.Phone.TapText("(ENVIAR)");
            // An address with no account is refused before any code is sent.
            h.Expect("No existe una cuenta con ese correo", "Aceptar");
            h.Phone.TypeInto("Correo electrónico", Harness.Correo);
            h.Phone.TapText("(ENVIAR)");
            h.Expect("verifique su código", "Aceptar");
            h.Until("Olvidé mi contraseña");

            // The mailed code replaces the account's password on the server, so reading it back
            // and signing in with it checks the whole recovery path without a mailbox.
            var codigo = h.Cuenta().Password;
            Assert.NotEqual(Harness.Clave, codigo);
            h.SignIn(Harness.Correo, codigo);
        }

        [Fact]
        public void Register_checks_each_field_then_returns_to_sign_in_with_the_new_account()
        {
            using var h = new Harness();
            // The app's photo picker takes the file named by VELVOTEC_PHOTO; these bytes only need
            // to form a file, and the finally block clears the variable so later tests get no
            // photo.
            var foto = Path.GetTempFileName();
            File.WriteAllBytes(foto, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            Environment.SetEnvironmentVariable("VELVOTEC_PHOTO", foto);
            try
            {
                h.Phone.TapText("Regístrate");
                h.Until("(REGISTRARSE)");
                // Taps register and checks that the alert names the next missing field; the steps
                // below fill one field after each alert, so their sequence is the order in which
                // the page validates.
                void Registrar(string error)
                {
                    h.Phone.TapText("(REGISTRARSE)");
                    h.Expect(error, "Aceptar");
                }

                Registrar("Seleccione una imagen de ejemplo del trabajo");
                // Tapping the first photo slot opens a source sheet; answering Cámara takes the
                // file set above.
                h.Phone.TapText("Fotografía 1");
                h.Expect("Seleccione una foto", "Cámara");

                var correo = "nueva@velvotec.example";
                Registrar("Ingrese su correo electrónico");
                h.Phone.TypeInto("Correo electrónico", correo);
                Registrar("Ingrese su nombre");
                h.Phone.TypeInto("Nombre(s)", "Ana");
                Registrar("Ingrese su apellido paterno");
                h.Phone.TypeInto("Apellido paterno", "Ruiz");
                Registrar("Ingrese su teléfono de contacto");
                h.Phone.TypeInto("Teléfono móvil", "5512345678");
                Registrar("Describa el trabajo");
                h.Phone.TypeInto("Describe el trabajo", "Plomería");
                Registrar("Seleccione su banco");
                h.Phone.TypeInto("Seleccione", "BBVA");
                Registrar("Ingrese su clabe interbancaria");
                h.Phone.TypeInto("CLABE Interbancaria", "012180001234567891");
                Registrar("Debe seleccionar al menos un día de trabajo");
                // Choosing Monday adds its hours at 00:00, and the page rejects those as an
                // invalid schedule.
                h.Phone.TapText("Lu");
                Registrar("ingrese un horario válido para el lunes");

                var screen = h.Screen;
                // The two time fields are found by their 00:00 text, and the bracketed number at
                // the start of each line is the control number Phone.Type needs; for example, a
                // line starting with [12] gives 12.
                var horas = screen.Split('\n').Where(l => l.Contains("00:00")).ToList();
                h.Phone.Type(int.Parse(horas[0].Split(']')[0].TrimStart('[')), "09:00");
                h.Phone.Type(int.Parse(horas[1].Split(']')[0].TrimStart('[')), "18:00");
                Registrar("Registro exitoso");

                // After registration the app returns to sign-in with the new address shown; the
                // password is read from the server account because the test never typed one.
                h.Until("Olvidé mi contraseña");
                Assert.Contains(correo, h.Screen);
                h.Phone.TypeInto("Contraseña", h.Cuenta(correo).Password);
                h.Phone.TapText("(Iniciar sesión)");
                h.Until("tab 1: Solicitudes");
            }
            finally
            {
                Environment.SetEnvironmentVariable("VELVOTEC_PHOTO", null);
            }
        }

        [Fact]
        public void Restablecer_sends_the_typed_password_only_within_a_session()
        {
            using var h = new Harness();
            // Before any sign-in, confirming the reset still fails, because there is no session.
            h.Phone.TypeInto("Contraseña", "Nueva2026x");
            h.Phone.TapText("Cambiar Contraseña");
            h.Expect("¿Seguro que desea enviar la nueva contraseña?", "Si");
            h.Expect("No se pudo enviar la nueva contraseña", "Aceptar");

            h.SignIn(Harness.Correo, Harness.Clave);
            // The phone is closed first, and the stored password is then changed on the server
            // under the state lock, so the automatic sign-in at restart is refused.
            h.Phone.Dispose();
            lock (h.State.Sync)
                h.Cuenta().Password = "CambiadaEnOtroLado";
            h.Restart();
            h.Expect("Usuario o contraseña incorrectos", "OK");
            // After that refused sign-in, the reset is accepted and the server account holds the
            // typed password.
            h.Phone.TypeInto("Contraseña", "Nueva2026x");
            h.Phone.TapText("Cambiar Contraseña");
            h.Expect("¿Seguro que desea enviar la nueva contraseña?", "Si");
            h.Expect("Contraseña enviada", "Aceptar");
            Assert.Equal("Nueva2026x", h.Cuenta().Password);
        }

        [Fact]
        public void Sign_out_asks_then_returns_to_sign_in_and_the_next_start_does_not_sign_in()
        {
            // signedIn starts the test already past the sign-in page.
            using var h = new Harness(signedIn: true);
            h.Phone.Tab(4);
            h.Phone.TapText("Cerrar Sesión");
            // Answering No leaves the profile tab selected, marked with an asterisk.
            h.Expect("¿Estas seguro?", "No");
            Assert.Contains("tab 4: Perfil*", h.Screen);
            h.Phone.TapText("Cerrar Sesión");
            h.Expect("¿Estas seguro?", "Si");
            h.Until("Olvidé mi contraseña");
            Assert.Contains(Harness.Correo, h.Screen);

            h.Restart();
            // Settle lets startup work finish, so the sign-in page still showing proves that
            // sign-out removed the session an earlier restart would reuse.
            h.Phone.Settle();
            Assert.Contains("Olvidé mi contraseña", h.Screen);
        }
    }
}
