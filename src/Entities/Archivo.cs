namespace VelvoTec.Entities
{
    /// <summary>
    /// A file sent in a service's chat; the download icon shows when it has an address.
    /// </summary>
    public class Archivo
    {
        public long IdArchivo { get; set; }
        public long IdServicio { get; set; }
        public string Mensaje { get; set; }
        public string Fecha { get; set; }
        public string Url { get; set; }
        public bool IsVisibleDownload => !string.IsNullOrEmpty(Url);
    }
}
