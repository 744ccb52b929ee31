/*
 * Calls models from the app's thread inside a signed-in app and checks both what each model
 * returns and what the API recorded in ApiState. Call starts the model's task through Phone.Invoke
 * and blocks until it finishes, so every assertion sees a completed request.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelvoTec.Entities;
using VelvoTec.Models;
using VelvoTec.Views.Common;
using VelvoTec.Views.Shared;
using Xamarin.Forms;
using Xunit;

namespace VelvoTec.Tests
{
    /// <summary>
    /// The models that no screen calls yet, called as a screen would: in the signed-in app.
    /// </summary>
    public class ModelTests
    {
        /// <summary>
        /// Invoke hands back the task started on the app's thread; GetAwaiter().GetResult() waits
        /// for it on the test thread and rethrows a failure as the task's own exception rather than
        /// as an AggregateException.
        /// </summary>
        static T Call<T>(Harness h, Func<Task<T>> call) => h.Phone.Invoke(call).GetAwaiter().GetResult();

        [Fact]
        public void A_visit_and_an_alert_are_recorded_for_the_service()
        {
            using var h = new Harness(signedIn: true);
            var visita = Call(h, () => new AgendarVisitaModel().PostAsync(201, new DateTime(2026, 12, 22), new TimeSpan(10, 30, 0)));
            var alerta = Call(h, () => new AlertasModel().PostAsync(201));
            // Service 999 is not on the server, so the model returns the server's error text in
            // its result instead of throwing.
            var otra = Call(h, () => new AlertasModel().PostAsync(999));

            Assert.False(visita.Error, visita.ErrorDescription);
            Assert.False(alerta.Error, alerta.ErrorDescription);
            Assert.Equal("El servicio no existe", otra.ErrorDescription);
            // Server lists are read under State.Sync, as every test here does with ApiState.
            lock (h.State.Sync)
            {
                Assert.Equal(new TimeSpan(10, 30, 0), h.State.Visitas.Single(v => v.IdServicio == 201).Hora);
                Assert.Single(h.State.Alertas, a => a.IdServicio == 201);
            }
        }

        [Fact]
        public void A_rating_is_checked_recorded_and_counted()
        {
            using var h = new Harness(signedIn: true);
            // A score of 9 is outside 1 to 5 and is refused, so only the second rating counts: the
            // summary then shows one rating with an average of 4.
            var fuera = Call(h, () => new CalificacionesModel().PostAsync(new Calificacion { IdServicio = 203, Puntuacion = 9 }));
            var buena = Call(h, () => new CalificacionesModel().PostAsync(new Calificacion { IdServicio = 203, Puntuacion = 4, Comentarios = "Puntual" }));
            var datos = Call(h, () => new CalificacionesModel().GetAsync());

            Assert.Equal("La calificación debe ser de 1 a 5", fuera.ErrorDescription);
            Assert.True(buena.Result);
            Assert.Equal(1, datos.Result.TotalCalificaciones);
            Assert.Equal(4m, datos.Result.Promedio);
        }

        [Fact]
        public void The_service_files_come_back_and_bind_to_the_chat_template()
        {
            using var h = new Harness(signedIn: true);
            var archivos = Call(h, () => new ArchivosModel().GetByIdAsync(203)).Result;
            Assert.Equal(2, archivos.Count);

            foreach (var archivo in archivos)
            {
                // The template is built and bound inside Invoke so its views are created on the
                // app's thread; only the label texts and the download icon's visibility are passed
                // back out.
                var (textos, descarga) = h.Phone.Invoke(() =>
                {
                    var vista = new ChatLeftMessageItemTemplate { BindingContext = archivo };
                    // FontAwesomeIcon is a Label, so icons are dropped here to leave only the
                    // message and the date.
                    var labels = vista.Descendants().OfType<Label>().Where(l => !(l is FontAwesomeIcon)).Select(l => l.Text).ToList();
                    return (labels, vista.FindByName<FontAwesomeIcon>("DownloadButton").IsVisible);
                });
                // Both sides are sorted, so the check does not depend on the order of the labels
                // in the template.
                Assert.Equal(new[] { archivo.Mensaje, archivo.Fecha }.OrderBy(x => x), textos.OrderBy(x => x));
                // The download icon is visible exactly when the file has a URL.
                Assert.Equal(!string.IsNullOrEmpty(archivo.Url), descarga);
            }
        }

        [Fact]
        public void The_position_comes_from_the_locator_and_is_zero_when_it_fails()
        {
            using var h = new Harness();
            // VELVOTEC_POSITION holds latitude,longitude for the locator; it is cleared in
            // finally, so the second call has no position and gets 0,0.
            Environment.SetEnvironmentVariable("VELVOTEC_POSITION", "19.4326,-99.1332");
            try
            {
                var posicion = Call(h, () => new PositionModel().GetPositionAsync());
                Assert.Equal((19.4326, -99.1332), (posicion.Latitude, posicion.Longitude));
            }
            finally
            {
                Environment.SetEnvironmentVariable("VELVOTEC_POSITION", null);
            }
            var ninguna = Call(h, () => new PositionModel().GetPositionAsync());
            Assert.Equal((0d, 0d), (ninguna.Latitude, ninguna.Longitude));
        }
    }
}
