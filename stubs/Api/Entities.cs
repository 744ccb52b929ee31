// Stand-in for the VelvoTec app's REST server (no real server behind it): the wire entities, with
// the same property names as the app's VelvoTec.Entities classes (app-side computed ones left out).
namespace VelvoTec.Api;

/// <summary>Envelope of every answer (always HTTP 200).</summary>
public sealed class RootObject
{
    public bool Error { get; set; }
    public string? ErrorDescription { get; set; }
    public object? Result { get; set; }
    public int TotalPages { get; set; }
}

public class LoginParameters
{
    public string? Usuario { get; set; }
    public string? Password { get; set; }
}

public class User
{
    public long IdProveedor { get; set; }
    public string? Token { get; set; }
    public string? Correo { get; set; }
    public string? Nombres { get; set; }
    public string? ApellidoPaterno { get; set; }
    public string? ApellidoMaterno { get; set; }
    public string? NumeroTelefonico { get; set; }
    public string? Descripcion { get; set; }
    public string? Banco { get; set; }
    public string? Clabe { get; set; }
    public byte[]? FotoPerfil { get; set; }
    public byte[]? FotoTrabajo1 { get; set; }
    public byte[]? FotoTrabajo2 { get; set; }
    public byte[]? FotoTrabajo3 { get; set; }
    public bool LunesDisponible { get; set; }
    public bool MartesDisponible { get; set; }
    public bool MiercolesDisponible { get; set; }
    public bool JuevesDisponible { get; set; }
    public bool ViernesDisponible { get; set; }
    public bool SabadoDisponible { get; set; }
    public bool DomingoDisponible { get; set; }
    public TimeSpan HoraInicioTrabajo { get; set; }
    public TimeSpan HoraFinTrabajo { get; set; }
    public TimeSpan HoraInicioMartes { get; set; }
    public TimeSpan HoraFinMartes { get; set; }
    public TimeSpan HoraInicioMiercoles { get; set; }
    public TimeSpan HoraFinMiercoles { get; set; }
    public TimeSpan HoraInicioJueves { get; set; }
    public TimeSpan HoraFinJueves { get; set; }
    public TimeSpan HoraInicioViernes { get; set; }
    public TimeSpan HoraFinViernes { get; set; }
    public TimeSpan HoraInicioSabado { get; set; }
    public TimeSpan HoraFinSabado { get; set; }
    public TimeSpan HoraInicioDomingo { get; set; }
    public TimeSpan HoraFinDomingo { get; set; }
}

public class Categoria
{
    public long IdCategoria { get; set; }
    public long IdCategoriaPadre { get; set; }
    public string? Nombre { get; set; }
}

public class Solicitud
{
    public long IdServicio { get; set; }
    public string? TipoServicio { get; set; }
    public List<Categoria> Categorias { get; set; } = new();
    public string? Detalle { get; set; }
    public List<string> Fotos { get; set; } = new();
    public string? FechaYHora { get; set; }
    public string? Direccion { get; set; }
    public double Latitud { get; set; }
    public double Longitud { get; set; }
}

public class Materiales
{
    public long IdServicioMaterial { get; set; }
    public long IdServicio { get; set; }
    public string? Descripcion { get; set; }
    public decimal Cantidad { get; set; }
    public decimal Importe { get; set; }
    public bool Editable { get; set; }
}

public class Servicio
{
    public long IdServicio { get; set; }
    public string? TipoString { get; set; }
    public string? FechaString { get; set; }
    public string? EstatusString { get; set; }
    public string? EstatusProveedorString { get; set; }
    public string? Detalle { get; set; }
    public string? CategoriasList { get; set; }
    public string? Direccion { get; set; }
    public double Latitud { get; set; }
    public double Longitud { get; set; }
    public List<Materiales> Materiales { get; set; } = new();
    public List<string> Fotos { get; set; } = new();
    public byte[]? FotoDocumentacionFinal { get; set; }
    public string? ComentariosDocumentacionFinal { get; set; }
}

public class Tarifas
{
    public long IdTarifa { get; set; }
    public string? Descripcion { get; set; }
    public decimal Monto { get; set; }
}

public class Almacen
{
    public long IdAlmacen { get; set; }
    public string? Nombre { get; set; }
}

public class ProductoInventario
{
    public long IdProductoInventario { get; set; }
    public long IdAlmacen { get; set; }
    public string? NombreProducto { get; set; }
    public string? DescripcionProducto { get; set; }
    public string? AlmacenString { get; set; }
    public string? ImagenProducto { get; set; }
    public string? UnidadMedida { get; set; }
    public decimal Existencia { get; set; }
    public decimal Precio { get; set; }
}

public class Notificaciones
{
    public long IdNotificacion { get; set; }
    public string? Titulo { get; set; }
    public string? Mensaje { get; set; }
    public string? Fecha { get; set; }
}

public class Archivo
{
    public long IdArchivo { get; set; }
    public long IdServicio { get; set; }
    public string? Mensaje { get; set; }
    public string? Fecha { get; set; }
    public string? Url { get; set; }
}

public class Calificacion
{
    public long IdServicio { get; set; }
    public int Puntuacion { get; set; }
    public string? Comentarios { get; set; }
}

public class CalificacionData
{
    public int TotalCalificaciones { get; set; }
    public decimal Promedio { get; set; }
}

/// <summary>Body of AgendarVisitaApi (the app sends an anonymous object: fecha, hora, idServicio).</summary>
public class AgendarVisitaParameters
{
    public DateTime Fecha { get; set; }
    public TimeSpan Hora { get; set; }
    public long IdServicio { get; set; }
}
