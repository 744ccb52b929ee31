/*
 * A tariff of a service: its id, description and amount.
 */
namespace VelvoTec.Entities
{
    public class Tarifas
    {
        public long IdTarifa { get; set; }
        public string Descripcion { get; set; }
        public decimal Monto { get; set; }
    }
}
