namespace VelvoTec.Entities
{
    /// <summary>
    /// The signed-in provider's ratings: how many and their average.
    /// </summary>
    public class CalificacionData
    {
        public int TotalCalificaciones { get; set; }
        public decimal Promedio { get; set; }
    }
}
