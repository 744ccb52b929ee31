/*
 * Works through the services tab of a signed-in app: switching between the upcoming and finished
 * lists, the options sheet of an upcoming service, editing a quote's materials by hand or from
 * inventory, finishing a service with its final photo, and the detail of a finished one.
 * Harness.AbrirServicio opens a service and answers its Más opciones sheet. Money figures are
 * checked as screen text, so each step waits with Until for the recomputed total before going on.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace VelvoTec.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void The_headers_switch_the_lists_and_an_empty_list_says_so()
        {
            using var h = new Harness(signedIn: true);
            h.Phone.Tab(2);
            h.Until("201 |");
            // Finished service 203 stays hidden while Próximos is selected, and because that list
            // has items, no empty message shows.
            Assert.DoesNotContain("203 |", h.Screen);
            Assert.DoesNotContain("No tienes servicios agendados", h.Screen);

            h.Phone.TapText("Finalizados");
            Assert.Contains("203 |", h.Screen);
            Assert.DoesNotContain("201 |", h.Screen);

            // Deleting the finished services on the server and refreshing brings up the finished
            // list's empty message; switching back shows the upcoming ones are untouched.
            lock (h.State.Sync)
                h.State.Servicios.RemoveAll(s => s.Finalizado);
            h.Phone.Refresh();
            h.Until("No tienes servicios finalizados");
            h.Phone.TapText("Próximos");
            Assert.Contains("201 |", h.Screen);
        }

        [Fact]
        public void An_upcoming_service_offers_quote_or_summary_and_a_finished_one_opens_its_detail()
        {
            using var h = new Harness(signedIn: true);
            h.AbrirServicio("201", "COTIZACIÓN");
            Assert.Equal("CotizacionPage", h.Phone.CurrentPage.GetType().Name);
            h.Phone.Back();
            h.AbrirServicio("201", "Fin del servicio");
            Assert.Equal("ResumenServicioPage", h.Phone.CurrentPage.GetType().Name);
            h.Phone.Back();
            h.Phone.TapText("Finalizados");
            h.Phone.TapText("203 |");
            Assert.Equal("DetalleServicioPage", h.Phone.CurrentPage.GetType().Name);
        }

        [Fact]
        public void The_quote_shows_its_totals_deletes_editable_materials_and_is_sent()
        {
            using var h = new Harness(signedIn: true);
            h.AbrirServicio("201", "COTIZACIÓN");
            // The total 350.50 is 200.00 plus 150.50.
            h.Until("$350.50");
            Assert.Contains("$200.00", h.Screen);
            Assert.Contains("$150.50", h.Screen);

            // The control after the Cinta teflón line is its delete action; removing it lowers the
            // total by 30.00, to 320.50.
            h.Phone.Tap(h.Number("Cinta teflón") + 1);
            h.Expect("¡Material eliminado!", "Aceptar");
            h.Until("$320.50");

            h.Phone.TapText("(Enviar cotización)");
            h.Expect("¿Desea enviar la cotización?", "Si");
            h.Expect("La cotización fue enviada correctamente.", "Aceptar");
            h.Until("201 |");
            // Sending the quote sets the service's provider status on the server to Cotización
            // Enviada.
            lock (h.State.Sync)
                Assert.Equal("Cotización Enviada", h.State.Servicios.Single(s => s.IdServicio == 201).EstatusProveedorString);
        }

        [Fact]
        public void An_accepted_quote_can_neither_be_edited_nor_deleted()
        {
            using var h = new Harness(signedIn: true);
            h.AbrirServicio("202", "COTIZACIÓN");
            h.Until("{menu: Eliminar}");
            // The control before the first Eliminar line is the material's row; tapping it tries
            // to edit and the next control tries to delete, both are refused, and the server still
            // holds the single material.
            int fila = h.Number("{menu: Eliminar}", before: true);
            h.Phone.Tap(fila);
            h.Expect("No se puede editar una cotización aceptada", "Aceptar");
            h.Phone.Tap(fila + 1);
            h.Expect("No se puede editar una cotización aceptada", "Aceptar");
            lock (h.State.Sync)
                Assert.Single(h.State.Servicios.Single(s => s.IdServicio == 202).Materiales);
        }

        [Fact]
        public void A_new_material_computes_unit_and_total_and_is_saved_then_edited_and_deleted()
        {
            using var h = new Harness(signedIn: true);
            h.AbrirServicio("201", "COTIZACIÓN");
            h.Until("$350.50");
            h.Phone.TapText("(Agregar)");
            // The sheet asks where the material comes from, and Otro opens the manual form.
            h.Expect("Desde", "Otro");

            // Focusing the unit price before a quantity is entered is refused with an alert.
            h.Phone.Tap(h.Number("Unitario", before: true));
            h.Expect("Primero debe ingresar una cantidad", "Ok");
            h.Phone.TypeInto("Descripción", "Codo PVC");
            h.Phone.TypeInto("Cantidad:", "4");
            h.Phone.Tap(h.Number("Unitario", before: true));
            h.Phone.TypeInto("Unitario", "2.5");
            // With quantity 4, a unit price of 2.5 fills in the total as 10.0.
            Assert.Contains("entry: 10.0", h.Screen);
            h.Phone.Tap(h.Number("Total", before: true));
            // A total typed while the quantity is 0 is checked only for raising no error in the
            // app.
            h.Phone.TypeInto("Cantidad:", "0");
            h.Phone.TypeInto("Total", "8");
            Assert.Empty(h.Phone.Errors);
            h.Phone.TypeInto("Cantidad:", "4");
            h.Phone.TypeInto("Total", "12");
            // With the quantity back at 4, a total of 12 gives a unit price of 3, since 12 / 4 =
            // 3.
            Assert.Contains("entry: 3", h.Screen);
            h.Phone.TapText("(Guardar)");
            h.Expect("Se han guardado tus cambios con éxito", "Aceptar");
            // Saving adds 12.00 to the quote: 350.50 + 12.00 = 362.50.
            h.Until("$362.50");

            h.Phone.TapText("Codo PVC");
            h.Until("Editar Material");
            h.Phone.TapText("(Eliminar)");
            h.Expect("¿Desea eliminar el material seleccionado?", "Si");
            h.Expect("¡Material eliminado!", "Aceptar");
            h.Until("$350.50");
            Assert.DoesNotContain("Codo PVC", h.Screen);

            // A material with only a description and a quantity can still be saved.
            h.Phone.TapText("(Agregar)");
            h.Expect("Desde", "Otro");
            h.Phone.TypeInto("Descripción", "Tapón");
            h.Phone.TypeInto("Cantidad:", "1");
            h.Phone.TapText("(Guardar)");
            h.Expect("Se han guardado tus cambios con éxito", "Aceptar");
            h.Until("Tapón");
        }

        [Fact]
        public void A_product_from_the_inventory_is_searched_checked_and_added_to_the_quote()
        {
            using var h = new Harness(signedIn: true);
            h.AbrirServicio("201", "COTIZACIÓN");
            h.Until("$350.50");
            h.Phone.TapText("(Agregar)");
            // Inventario opens the product search, which lists the warehouses.
            h.Expect("Desde", "Inventario");
            h.Until("Almacén Norte Azcapotzalco");

            h.Phone.TapText("(Buscar)");
            h.Expect("Buscar", "Aceptar");
            // The search sends both the warehouse and the text; "tubo" finds Tubo PVC in that
            // warehouse.
            h.Phone.TypeInto("Seleccione el almacén", "Almacén Central Iztapalapa");
            h.Phone.TypeInto("Búsqueda", "tubo");
            h.Phone.TapText("(Buscar)");
            h.Phone.TapText("Tubo PVC");
            h.Until("Existencia");

            // The quantity must be a number of at least 1: empty and 0 give Cantidad mínima 1, and
            // text gives Ingrese solo números.
            h.Phone.TapText("(Agregar)");
            h.Expect("Cantidad mínima 1", "Aceptar");
            h.Phone.TypeInto("¡COTIZA!", "0");
            h.Phone.TapText("(Agregar)");
            h.Expect("Cantidad mínima 1", "Aceptar");
            h.Phone.TypeInto("¡COTIZA!", "dos");
            h.Phone.TapText("(Agregar)");
            h.Expect("Ingrese solo números", "Aceptar");
            h.Phone.TypeInto("¡COTIZA!", "2");
            h.Phone.TapText("(Agregar)");
            // The confirmation shows the line total, 179.80 for 2 units, which is 89.90 each.
            h.Expect("$179.80", "Si");
            h.Expect("¡Producto agregado!", "Aceptar");
            Assert.DoesNotContain("Existencia", h.Screen);

            h.Phone.Back();
            // Back on the quote, the total grows by that line: 350.50 + 179.80 = 530.30.
            h.Until("$530.30");
            Assert.Contains("Tubo PVC", h.Screen);
        }

        [Fact]
        public void The_summary_needs_the_final_photo_then_finishes_the_service()
        {
            using var h = new Harness(signedIn: true);
            h.AbrirServicio("201", "Fin del servicio");
            h.Until("Termopar universal");
            Assert.Contains("Mantenimiento 18/12/2026 09:00", h.Screen);

            // Finishing without a final photo is refused.
            h.Phone.TapText("(Fin  servicio)");
            h.Expect("Seleccione una fotografía de la documentación final", "Aceptar");

            var foto = Path.GetTempFileName();
            File.WriteAllBytes(foto, new byte[] { 1, 2, 3 });
            // The variable is set only around the tap on the photo control and cleared in finally,
            // so later tests get no photo.
            Environment.SetEnvironmentVariable("VELVOTEC_PHOTO", foto);
            try
            {
                h.Phone.TapText("(tap)");
            }
            finally
            {
                Environment.SetEnvironmentVariable("VELVOTEC_PHOTO", null);
            }
            h.Phone.TypeInto("Comentarios", "Piloto cambiado");
            h.Phone.TapText("(Fin  servicio)");
            h.Expect("¡Servicio finalizado exitosamente!", "Aceptar");
            // After finishing, the list shows upcoming services again; 201 has left it, appears
            // under Finalizados, and its comment is saved on the server.
            h.Until("202 |");
            Assert.DoesNotContain("201 |", h.Screen);
            h.Phone.TapText("Finalizados");
            Assert.Contains("201 |", h.Screen);
            lock (h.State.Sync)
                Assert.Equal("Piloto cambiado", h.State.Servicios.Single(s => s.IdServicio == 201).ComentariosDocumentacionFinal);
        }

        [Fact]
        public void A_finished_service_shows_its_charges_materials_and_photos()
        {
            using var h = new Harness(signedIn: true);
            h.Phone.Tab(2);
            h.Phone.TapText("Finalizados");
            h.Phone.TapText("203 |");
            // The total 520.50 is the fee of 380.00 plus 140.50 for materials.
            h.Until("Total | $520.50");
            Assert.Contains("Tarifa | $380.00", h.Screen);
            Assert.Contains("Materiales | $140.50", h.Screen);
            Assert.Contains("Cable calibre 12 (metro) | $92.50", h.Screen);

            // Tapping a photo name opens ImagenPage.
            h.Phone.TapText("comedor-1.jpg");
            Assert.Equal("ImagenPage", h.Phone.CurrentPage.GetType().Name);
        }
    }
}
