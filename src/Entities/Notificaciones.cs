/*
 * A notification shown to the provider: title, message and date text.
 */
namespace VelvoTec.Entities
{
    public class Notificaciones
    {
        public long IdNotificacion { get; set; }
        public string Titulo { get; set; }
        public string Mensaje { get; set; }
        public string Fecha { get; set; }
    }
}
