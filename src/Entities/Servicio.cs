using System.Collections.Generic;

namespace VelvoTec.Entities
{
    /// <summary>
    /// An accepted service: its list row, its summary and detail, and the final documentation
    /// that finishes it.
    /// </summary>
    public class Servicio
    {
        public long IdServicio { get; set; }
        public string TipoString { get; set; }
        public string FechaString { get; set; }
        public string TipoFechaString => $"{TipoString} {FechaString}";
        public string EstatusString { get; set; }
        public string EstatusProveedorString { get; set; }
        public string Detalle { get; set; }
        public string CategoriasList { get; set; }
        public string Direccion { get; set; }
        public double Latitud { get; set; }
        public double Longitud { get; set; }
        public List<Materiales> Materiales { get; set; }
        public List<string> Fotos { get; set; }
        public byte[] FotoDocumentacionFinal { get; set; }
        public string ComentariosDocumentacionFinal { get; set; }
    }
}
