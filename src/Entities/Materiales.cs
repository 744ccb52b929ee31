/*
 * Json.NET fills the stored fields; the JsonIgnore texts are for display only and are left out
 * when a material is posted.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace VelvoTec.Entities
{
    /// <summary>
    /// A material of a service's quote; Importe is the total of the row.
    /// </summary>
    public class Materiales
    {
        public long IdServicioMaterial { get; set; }
        public long IdServicio { get; set; }
        public string Descripcion { get; set; }
        public decimal Cantidad { get; set; }
        public decimal Importe { get; set; }
        public bool Editable { get; set; }

        [JsonIgnore]
        public string TextCantidad => Cantidad.ToString("0.##");
        [JsonIgnore]
        public string TextImporte => Importe.ToString("0.00");
        [JsonIgnore]
        public string TextImporteUnitario => Cantidad == 0 ? "" : (Importe / Cantidad).ToString("0.00");
        [JsonIgnore]
        public Color EstatusColor => Editable ? Color.Black : Color.Gray;
    }
}
