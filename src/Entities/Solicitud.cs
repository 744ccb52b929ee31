using System.Collections.Generic;

namespace VelvoTec.Entities
{
    /// <summary>
    /// A client's request waiting for a provider to accept or reject it.
    /// </summary>
    public class Solicitud
    {
        public long IdServicio { get; set; }
        public string TipoServicio { get; set; }
        public List<Categoria> Categorias { get; set; }
        public string Detalle { get; set; }
        public List<string> Fotos { get; set; }
        public string FechaYHora { get; set; }
        public string Direccion { get; set; }
        public double Latitud { get; set; }
        public double Longitud { get; set; }
    }
}
