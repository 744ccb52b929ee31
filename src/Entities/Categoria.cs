/*
 * A category with its id, its parent's id and its name.
 */
namespace VelvoTec.Entities
{
    public class Categoria
    {
        public long IdCategoria { get; set; }
        public long IdCategoriaPadre { get; set; }
        public string Nombre { get; set; }
    }
}
