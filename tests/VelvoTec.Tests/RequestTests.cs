/*
 * Checks the pending-request screen of a signed-in app: its details, photo and map links, and what
 * accepting or rejecting does to the queue, including a request the server no longer offers.
 */
using System.Linq;
using Xunit;

namespace VelvoTec.Tests
{
    public class RequestTests
    {
        [Fact]
        public void The_request_shows_its_data_photos_and_map_and_accepting_makes_it_an_upcoming_service()
        {
            using var h = new Harness(signedIn: true);
            var screen = h.Screen;
            Assert.Contains("Plomería, Fugas de agua", screen);
            Assert.Contains("20/12/2026 10:00", screen);
            Assert.Contains("Av. Insurgentes Sur 1602", screen);

            h.Phone.TapText("fregadero-1.jpg");
            Assert.Equal("ImagenPage", h.Phone.CurrentPage.GetType().Name);
            Assert.Contains("fregadero-1.jpg", h.Screen);
            h.Phone.Back();

            // The map control opens a maps URL built from the request's coordinates, which the
            // phone records in OpenedUris.
            h.Phone.TapText("<map:");
            Assert.Contains("http://maps.google.com/maps?q=19.3637,-99.183", h.Phone.OpenedUris);

            h.Phone.TapText("(ACEPTAR)");
            h.Expect("Aceptar", "Si");
            // After accepting, the next request's date shows, and service 101 appears among the
            // services on tab 2.
            h.Until("21/12/2026 16:30");
            h.Phone.Tab(2);
            h.Until("101 |");
        }

        [Fact]
        public void Rejecting_shows_the_next_request_and_then_the_no_request_view()
        {
            using var h = new Harness(signedIn: true);
            h.Phone.TapText("(CANCELAR)");
            h.Expect("Rechazar", "Si");
            h.Until("21/12/2026 16:30");
            h.Phone.TapText("(CANCELAR)");
            h.Expect("Rechazar", "Si");
            // After two rejections no request is left, so the empty view shows with no accept
            // button.
            h.Until("No. Solicitud");
            Assert.DoesNotContain("(ACEPTAR)", h.Screen);
        }

        [Fact]
        public void Accepting_a_request_taken_meanwhile_shows_the_server_text()
        {
            using var h = new Harness(signedIn: true);
            // Marking request 101 as no longer pending after the app has loaded it makes the
            // accept meet the server's refusal; the app then moves on to the next request.
            lock (h.State.Sync)
                h.State.Solicitudes.Single(s => s.IdServicio == 101).Pendiente = false;
            h.Phone.TapText("(ACEPTAR)");
            h.Expect("Aceptar", "Si");
            h.Expect("Este servicio ya no esta disponible", "Aceptar");
            h.Until("21/12/2026 16:30");
        }
    }
}
