namespace VelvoTec.Entities
{
    /// <summary>
    /// The provider's rating of the client of one service.
    /// </summary>
    public class Calificacion
    {
        public long IdServicio { get; set; }
        public int Puntuacion { get; set; }
        public string Comentarios { get; set; }
    }
}
