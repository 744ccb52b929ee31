/*
 * A warehouse product as listed in the inventory search, with its stock and unit price.
 */
namespace VelvoTec.Entities
{
    public class ProductoInventario
    {
        public long IdProductoInventario { get; set; }
        public long IdAlmacen { get; set; }
        public string NombreProducto { get; set; }
        public string DescripcionProducto { get; set; }
        public string AlmacenString { get; set; }
        public string ImagenProducto { get; set; }
        public string UnidadMedida { get; set; }
        public decimal Existencia { get; set; }
        public decimal Precio { get; set; }
        /// <summary>
        /// Stock with its unit, e.g. 2.50 and "kg" gives "2.5 kg".
        /// </summary>
        public string ExistenciaDetalle => $"{Existencia:0.##} {UnidadMedida}";
    }
}
