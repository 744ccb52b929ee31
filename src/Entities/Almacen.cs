/*
 * A warehouse: its id and name, as listed by the warehouses call.
 */
namespace VelvoTec.Entities
{
    public class Almacen
    {
        public long IdAlmacen { get; set; }
        public string Nombre { get; set; }
    }
}
