using Xunit;

namespace VelvoTec.Tests
{
    public class AccountTests
    {
        [Fact]
        public void SignIn_checks_the_fields_and_the_server_then_signs_in_again_by_itself()
        {
            using var h = new Harness();
            h.Phone.TapText("(Iniciar sesión)");
            h.Expect("Ingrese usuario", "Aceptar");
            h.Phone.TypeInto("Correo electrónico", Harness.Correo);
            h.Phone.TapText("(Iniciar sesión)");
            h.Expect("Ingrese su contraseña", "Aceptar");
            h.Phone.TypeInto("Contraseña", "otra");
            h.Phone.TapText("(Iniciar sesión)");
            h.Expect("Usuario o contraseña incorrectos", "OK");

            h.SignIn(Harness.Correo, Harness.Clave);
            h.Restart();
            h.Until("tab 1: Solicitudes");
        }
    }
}
