// Stand-in for the VelvoTec app's REST server (no real server behind it): every controller the app
// calls, working on the in-memory ApiState. Handlers run inside the state lock; errors are thrown
// as ApiException with the Spanish text the app shows.
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace VelvoTec.Api;

public static class Controllers
{
    private const string NoServicio = "El servicio no existe";
    private const string NoEditable = "No se puede editar una cotización aceptada";
    private const string YaFinalizado = "El servicio ya fue finalizado";

    public static RouteTable Create() => new RouteTable()
        // ---- accounts (no session) ----
        .Post("LoginApi", Login, needsSession: false)
        .Post("SignUpApi", SignUp, needsSession: false)
        .Post("RecoverPasswordApi", RecoverPassword, needsSession: false)
        .Post("ChangePasswordApi", ChangePassword)
        .Post("PedidoUrgenteApi", PedidoUrgente)
        // ---- requests and services ----
        .Get("SolicitudesApi", GetSolicitud)
        .Post("SolicitudesApi", ResponderSolicitud)
        .Get("ServiciosApi", GetServicios)
        .Post("ServiciosApi", FinalizarServicio)
        .Get("TarifasApi", GetTarifa)
        .Get("MaterialesApi", GetMateriales)
        .Post("MaterialesApi", GuardarMaterial)
        .Delete("MaterialesApi", BorrarMaterial)
        .Post("CotizacionApi", EnviarCotizacion)
        // ---- inventory ----
        .Get("AlmacenesApi", GetAlmacenes)
        .Get("InventarioProductoApi", GetInventario)
        .Post("InventarioProductoApi", AgregarProducto)
        // ---- the rest ----
        .Get("NotificacionesApi", GetNotificaciones)
        .Delete("NotificacionesApi", BorrarNotificacion)
        .Post("AgendarVisitaApi", AgendarVisita)
        .Post("AlertasApi", EnviarAlerta)
        .Get("ChatApi", GetArchivos)
        .Get("CalificarClienteApi", GetCalificaciones)
        .Post("CalificarClienteApi", Calificar);

    private static ApiException Err(string message) => new(message);

    // ======================= accounts =======================

    private static User Login(Call c)
    {
        var p = c.Body<LoginParameters>();
        var account = c.State.FindAccount(p.Usuario);
        if (account is null || p.Password is null || account.Password != p.Password)
            throw Err("Usuario o contraseña incorrectos");
        var user = PublicUser(account);
        user.Token = c.State.IssueToken(account);
        return user;
    }

    /// <summary>The profile as the app sees it: no password, no photos, no token yet.</summary>
    private static User PublicUser(Account account)
    {
        var user = JsonSerializer.Deserialize<User>(JsonSerializer.Serialize<User>(account, ApiJson.Options), ApiJson.Options)!;
        user.Token = null;
        user.FotoPerfil = user.FotoTrabajo1 = user.FotoTrabajo2 = user.FotoTrabajo3 = null;
        return user;
    }

    private static long SignUp(Call c)
    {
        var u = c.Body<User>();
        var correo = u.Correo?.Trim();
        if (string.IsNullOrEmpty(correo))
            throw Err("Ingrese su correo electrónico");
        if (c.State.FindAccount(correo) is not null)
            throw Err("El correo ya está registrado");

        var account = JsonSerializer.Deserialize<Account>(JsonSerializer.Serialize<User>(u, ApiJson.Options), ApiJson.Options)!;
        account.IdProveedor = c.State.NextProveedorId();
        account.Correo = correo;
        account.Token = null;
        account.Password = ApiState.GeneratePassword();
        account.PedidosUrgentes = false;
        c.State.Accounts.Add(account);

        var nombre = string.IsNullOrWhiteSpace(account.Nombres) ? "proveedor" : account.Nombres.Trim();
        Mail.Send(correo, "Bienvenido a VelvoTec",
            $"Hola {nombre}:",
            "Gracias por registrarte como proveedor de servicios en VelvoTec.",
            "Para comenzar:",
            "  1. Abre la aplicación VelvoTec.",
            $"  2. Inicia sesión con tu correo {correo} y esta contraseña: {account.Password}",
            "  3. Cambia tu contraseña desde el menú \"Cambiar contraseña\".",
            "  4. Revisa las solicitudes nuevas y acepta las que puedas atender.",
            "Equipo VelvoTec");
        return account.IdProveedor;
    }

    private static bool RecoverPassword(Call c)
    {
        var account = c.State.FindAccount(c.Text("correo"));
        if (account is null)
            throw Err("No existe una cuenta con ese correo");
        var code = ApiState.GeneratePassword();
        account.Password = code;
        Mail.Send(account.Correo!, "Recuperación de contraseña",
            $"Hola {account.Nombres}:",
            "Recibimos una solicitud para recuperar tu contraseña de VelvoTec.",
            $"Tu código de acceso es: {code}",
            "Úsalo como contraseña para iniciar sesión y después cámbialo desde \"Cambiar contraseña\".",
            "Si no solicitaste este cambio, comunícate con soporte.",
            "Equipo VelvoTec");
        return true;
    }

    private static bool ChangePassword(Call c)
    {
        var password = c.Text("password") ?? "";
        if (password.Length < 8)
            throw Err("La contraseña debe contener al menos 8 caracteres");
        c.Me.Password = password;
        return true;
    }

    private static long PedidoUrgente(Call c)
    {
        var habilitar = c.Bool("habilitar");
        var me = c.Me;
        me.PedidosUrgentes = habilitar;
        Mail.Log($"PEDIDOS URGENTES {(habilitar ? "habilitados" : "deshabilitados")} para {me.Correo} (IdProveedor {me.IdProveedor})");
        return me.IdProveedor;
    }

    // ======================= requests =======================

    private static Solicitud GetSolicitud(Call c)
    {
        var me = c.Me.IdProveedor;
        var s = c.State.Solicitudes
            .Where(x => x.Pendiente && !x.RechazadaPor.Contains(me))
            .OrderBy(x => x.IdServicio)
            .FirstOrDefault();
        if (s is null)
            throw Err("No hay solicitudes por el momento");
        return new Solicitud
        {
            IdServicio = s.IdServicio,
            TipoServicio = s.TipoServicio,
            Categorias = (s.Categorias ?? new()).Select(k => new Categoria { IdCategoria = k.IdCategoria, IdCategoriaPadre = k.IdCategoriaPadre, Nombre = k.Nombre }).ToList(),
            Detalle = s.Detalle,
            Fotos = (s.Fotos ?? new()).ToList(),
            FechaYHora = s.FechaYHora,
            Direccion = s.Direccion,
            Latitud = s.Latitud,
            Longitud = s.Longitud,
        };
    }

    private static int ResponderSolicitud(Call c)
    {
        var me = c.Me;
        var id = c.Long("idServicio");
        var estatus = (int)c.Long("estatus");
        if (estatus != 185 && estatus != 186)
            throw Err("Estatus no válido");
        var s = c.State.Solicitudes.FirstOrDefault(x => x.IdServicio == id);
        if (s is null || !s.Pendiente)
            throw Err("Este servicio ya no esta disponible");

        if (estatus == 186)
        {
            s.RechazadaPor.Add(me.IdProveedor);
            return estatus;
        }

        s.Pendiente = false;
        s.IdProveedorAcepto = me.IdProveedor;
        c.State.Servicios.Add(new ServicioRecord
        {
            IdServicio = s.IdServicio,
            IdProveedor = me.IdProveedor,
            TipoString = s.TipoServicio,
            FechaString = s.FechaYHora,
            CategoriasList = string.Join(", ", (s.Categorias ?? new()).Select(k => k.Nombre)),
            Detalle = s.Detalle,
            Direccion = s.Direccion,
            Latitud = s.Latitud,
            Longitud = s.Longitud,
            Fotos = (s.Fotos ?? new()).ToList(),
            EstatusProveedorString = "Servicio Aceptado",
            EstatusString = "Confirmado",
            Materiales = new(),
            Tarifa = s.Tarifa is null ? null : new Tarifas { IdTarifa = s.Tarifa.IdTarifa, Descripcion = s.Tarifa.Descripcion, Monto = s.Tarifa.Monto },
        });
        return estatus;
    }

    // ======================= services =======================

    private static Servicio ToWire(ServicioRecord s)
    {
        var editable = ApiState.IsEditable(s);
        return new Servicio
        {
            IdServicio = s.IdServicio,
            TipoString = s.TipoString,
            FechaString = s.FechaString,
            EstatusString = s.EstatusString,
            EstatusProveedorString = s.EstatusProveedorString,
            Detalle = s.Detalle,
            CategoriasList = s.CategoriasList,
            Direccion = s.Direccion,
            Latitud = s.Latitud,
            Longitud = s.Longitud,
            Materiales = s.Materiales.OrderBy(m => m.IdServicioMaterial).Select(m => ToWire(m, editable)).ToList(),
            Fotos = (s.Fotos ?? new()).ToList(),
            FotoDocumentacionFinal = s.FotoDocumentacionFinal,
            ComentariosDocumentacionFinal = s.ComentariosDocumentacionFinal,
        };
    }

    private static Materiales ToWire(Materiales m, bool editable) => new()
    {
        IdServicioMaterial = m.IdServicioMaterial,
        IdServicio = m.IdServicio,
        Descripcion = m.Descripcion,
        Cantidad = m.Cantidad,
        Importe = m.Importe,
        Editable = editable,
    };

    private static ServicioRecord MyServicio(Call c, long idServicio)
        => c.State.FindServicio(c.Me.IdProveedor, idServicio) ?? throw Err(NoServicio);

    private static object GetServicios(Call c)
    {
        if (c.Has("idServicio"))
            return ToWire(MyServicio(c, c.Long("idServicio")));

        var finalizados = c.OptionalBool("finalizados") ?? false;
        var mine = c.State.Servicios.Where(s => s.IdProveedor == c.Me.IdProveedor && s.Finalizado == finalizados);
        // Upcoming: soonest first; finished: latest first.
        var ordered = finalizados
            ? mine.OrderByDescending(s => ApiState.ParseFecha(s.FechaString) ?? DateTime.MinValue).ThenByDescending(s => s.IdServicio)
            : mine.OrderBy(s => ApiState.ParseFecha(s.FechaString) ?? DateTime.MaxValue).ThenBy(s => s.IdServicio);
        return ordered.Select(ToWire).ToList();
    }

    private static bool FinalizarServicio(Call c)
    {
        var body = c.Body<Servicio>();
        if (body.FotoDocumentacionFinal is null || body.FotoDocumentacionFinal.Length == 0)
            throw Err("Seleccione una fotografía de la documentación final");
        var s = c.State.FindServicio(c.Me.IdProveedor, body.IdServicio);
        if (s is null || s.Finalizado)
            throw Err(NoServicio);
        if (ApiState.IsQuoteAccepted(s))
            s.CotizacionAceptada = true;
        s.Finalizado = true;
        s.FechaFinalizacion = DateTime.Now;
        s.EstatusProveedorString = ApiState.EstatusFinalizado;
        s.EstatusString = ApiState.EstatusFinalizado;
        s.FotoDocumentacionFinal = body.FotoDocumentacionFinal;
        s.ComentariosDocumentacionFinal = body.ComentariosDocumentacionFinal;
        return true;
    }

    private static Tarifas GetTarifa(Call c)
    {
        var s = MyServicio(c, c.Long("idServicio"));
        var t = s.Tarifa ?? throw Err("El servicio no tiene tarifa");
        return new Tarifas { IdTarifa = t.IdTarifa, Descripcion = t.Descripcion, Monto = t.Monto };
    }

    // ======================= materials and quote =======================

    private static List<Materiales> GetMateriales(Call c)
    {
        var s = MyServicio(c, c.Long("idServicio"));
        var editable = ApiState.IsEditable(s);
        return s.Materiales.OrderBy(m => m.IdServicioMaterial).Select(m => ToWire(m, editable)).ToList();
    }

    private static (ServicioRecord Servicio, Materiales Material)? FindMaterial(Call c, long idServicioMaterial)
    {
        foreach (var s in c.State.Servicios.Where(s => s.IdProveedor == c.Me.IdProveedor))
        {
            var m = s.Materiales.FirstOrDefault(x => x.IdServicioMaterial == idServicioMaterial);
            if (m is not null)
                return (s, m);
        }
        return null;
    }

    private static long GuardarMaterial(Call c)
    {
        var body = c.Body<Materiales>();
        if (string.IsNullOrWhiteSpace(body.Descripcion))
            throw Err("Ingrese la descripción del material");
        if (body.Cantidad <= 0)
            throw Err("La cantidad debe ser mayor a cero");
        if (body.Importe < 0)
            throw Err("El importe no puede ser negativo");

        if (body.IdServicioMaterial == 0)
        {
            var s = MyServicio(c, body.IdServicio);
            if (!ApiState.IsEditable(s))
                throw Err(NoEditable);
            var m = new Materiales
            {
                IdServicioMaterial = c.State.NextMaterialId(),
                IdServicio = s.IdServicio,
                Descripcion = body.Descripcion.Trim(),
                Cantidad = body.Cantidad,
                Importe = body.Importe,
                Editable = true,
            };
            s.Materiales.Add(m);
            return m.IdServicioMaterial;
        }

        var found = FindMaterial(c, body.IdServicioMaterial) ?? throw Err("El material no existe");
        if (!ApiState.IsEditable(found.Servicio))
            throw Err(NoEditable);
        found.Material.Descripcion = body.Descripcion.Trim();
        found.Material.Cantidad = body.Cantidad;
        found.Material.Importe = body.Importe;
        return found.Material.IdServicioMaterial;
    }

    private static bool BorrarMaterial(Call c)
    {
        var found = FindMaterial(c, c.Long("idServicioMaterial")) ?? throw Err("El material no existe");
        if (!ApiState.IsEditable(found.Servicio))
            throw Err(NoEditable);
        found.Servicio.Materiales.Remove(found.Material);
        return true;
    }

    private static bool EnviarCotizacion(Call c)
    {
        var s = MyServicio(c, c.Long("idServicio"));
        if (s.Finalizado)
            throw Err(YaFinalizado);
        if (s.Materiales.Count == 0)
            throw Err("Debe agregar por lo menos un material");
        if (ApiState.IsQuoteAccepted(s))
            throw Err(NoEditable);
        ApiState.SetEstatusProveedor(s, "Cotización Enviada");
        return true;
    }

    // ======================= inventory =======================

    private static List<Almacen> GetAlmacenes(Call c)
        => c.State.Almacenes.OrderBy(a => a.IdAlmacen).Select(a => new Almacen { IdAlmacen = a.IdAlmacen, Nombre = a.Nombre }).ToList();

    private static ProductoInventario Copy(ProductoInventario p) => new()
    {
        IdProductoInventario = p.IdProductoInventario,
        IdAlmacen = p.IdAlmacen,
        NombreProducto = p.NombreProducto,
        DescripcionProducto = p.DescripcionProducto,
        AlmacenString = p.AlmacenString,
        ImagenProducto = p.ImagenProducto,
        UnidadMedida = p.UnidadMedida,
        Existencia = p.Existencia,
        Precio = p.Precio,
    };

    private static object GetInventario(Call c)
    {
        if (c.Has("idProductoInventario"))
        {
            var id = c.Long("idProductoInventario");
            var p = c.State.Productos.FirstOrDefault(x => x.IdProductoInventario == id) ?? throw Err("El producto no existe");
            return Copy(p);
        }

        var idAlmacen = c.Has("idAlmacen") ? c.Long("idAlmacen") : 0;
        var busqueda = Fold(c.Text("busqueda")?.Trim() ?? "");
        return c.State.Productos
            .Where(p => idAlmacen == 0 || p.IdAlmacen == idAlmacen)
            .Where(p => busqueda.Length == 0
                        || Fold(p.NombreProducto).Contains(busqueda, StringComparison.Ordinal)
                        || Fold(p.DescripcionProducto).Contains(busqueda, StringComparison.Ordinal))
            .OrderBy(p => p.IdProductoInventario)
            .Select(Copy)
            .ToList();
    }

    /// <summary>Lower case without Spanish accents, so "tuberia" finds "Tubería".</summary>
    private static string Fold(string? text)
    {
        if (string.IsNullOrEmpty(text))
            return "";
        var sb = new StringBuilder(text.Length);
        foreach (var ch in text.ToLowerInvariant())
        {
            sb.Append(ch switch
            {
                'á' or 'à' or 'ä' or 'â' => 'a',
                'é' or 'è' or 'ë' or 'ê' => 'e',
                'í' or 'ì' or 'ï' or 'î' => 'i',
                'ó' or 'ò' or 'ö' or 'ô' => 'o',
                'ú' or 'ù' or 'ü' or 'û' => 'u',
                'ñ' => 'n',
                _ => ch,
            });
        }
        return sb.ToString();
    }

    private static long AgregarProducto(Call c)
    {
        var idProducto = c.Long("idProductoInventario");
        var idServicio = c.Long("idServicio");
        var cantidad = c.Decimal("cantidad");
        var p = c.State.Productos.FirstOrDefault(x => x.IdProductoInventario == idProducto) ?? throw Err("El producto no existe");
        var s = MyServicio(c, idServicio);
        if (cantidad <= 0)
            throw Err("Cantidad mínima 1");
        if (cantidad > p.Existencia)
            throw Err("No hay existencia suficiente");
        if (!ApiState.IsEditable(s))
            throw Err(NoEditable);

        var m = new Materiales
        {
            IdServicioMaterial = c.State.NextMaterialId(),
            IdServicio = s.IdServicio,
            Descripcion = p.NombreProducto,
            Cantidad = cantidad,
            Importe = Math.Round(p.Precio * cantidad, 2, MidpointRounding.AwayFromZero),
            Editable = true,
        };
        s.Materiales.Add(m);
        p.Existencia -= cantidad;
        return m.IdServicioMaterial;
    }

    // ======================= notifications =======================

    private static Paged GetNotificaciones(Call c)
    {
        var page = Math.Max(0, c.Int("page", 0));
        var pageSize = c.Int("pageSize", 10);
        if (pageSize <= 0)
            pageSize = 10;
        var mine = c.State.Notificaciones
            .Where(n => n.IdProveedor == c.Me.IdProveedor)
            .OrderByDescending(n => ApiState.ParseFecha(n.Fecha) ?? DateTime.MinValue)
            .ThenByDescending(n => n.IdNotificacion)
            .ToList();
        var totalPages = (int)Math.Ceiling(mine.Count / (double)pageSize);
        var items = mine.Skip(page * pageSize).Take(pageSize)
            .Select(n => new Notificaciones { IdNotificacion = n.IdNotificacion, Titulo = n.Titulo, Mensaje = n.Mensaje, Fecha = n.Fecha })
            .ToList();
        return new Paged(items, totalPages);
    }

    private static bool BorrarNotificacion(Call c)
    {
        var id = c.Long("idNotificacion");
        var n = c.State.Notificaciones.FirstOrDefault(x => x.IdNotificacion == id && x.IdProveedor == c.Me.IdProveedor)
                ?? throw Err("La notificación no existe");
        c.State.Notificaciones.Remove(n);
        return true;
    }

    // ======================= visits, alerts, chat =======================

    private static long AgendarVisita(Call c)
    {
        var body = c.Body<AgendarVisitaParameters>();
        var s = MyServicio(c, body.IdServicio);
        if (s.Finalizado)
            throw Err(YaFinalizado);
        var visita = new Visita
        {
            IdVisita = c.State.NextVisitaId(),
            IdServicio = s.IdServicio,
            IdProveedor = c.Me.IdProveedor,
            Fecha = body.Fecha.Date,
            Hora = body.Hora,
            FechaRegistro = DateTime.Now,
        };
        c.State.Visitas.Add(visita);
        ApiState.SetEstatusProveedor(s, "Visita Agendada");
        return visita.IdVisita;
    }

    private static int EnviarAlerta(Call c)
    {
        var s = MyServicio(c, c.Long("idServicio"));
        var alerta = new Alerta
        {
            IdAlerta = c.State.NextAlertaId(),
            IdServicio = s.IdServicio,
            IdProveedor = c.Me.IdProveedor,
            FechaRegistro = DateTime.Now,
        };
        c.State.Alertas.Add(alerta);
        Mail.Log($"ALERTA {alerta.IdAlerta} del servicio {s.IdServicio} ({c.Me.Correo})");
        return alerta.IdAlerta;
    }

    private static List<Archivo> GetArchivos(Call c)
    {
        var s = MyServicio(c, c.Long("idServicio"));
        return c.State.Archivos
            .Where(a => a.IdServicio == s.IdServicio)
            .OrderBy(a => a.IdArchivo)
            .Select(a => new Archivo { IdArchivo = a.IdArchivo, IdServicio = a.IdServicio, Mensaje = a.Mensaje, Fecha = a.Fecha, Url = a.Url })
            .ToList();
    }

    // ======================= ratings =======================

    private static CalificacionData GetCalificaciones(Call c)
    {
        var mine = c.State.Calificaciones.Where(r => r.IdProveedor == c.Me.IdProveedor).ToList();
        return new CalificacionData
        {
            TotalCalificaciones = mine.Count,
            Promedio = mine.Count == 0 ? 0m : Math.Round((decimal)mine.Average(r => r.Puntuacion), 2, MidpointRounding.AwayFromZero),
        };
    }

    private static bool Calificar(Call c)
    {
        var body = c.Body<Calificacion>();
        if (body.Puntuacion < 1 || body.Puntuacion > 5)
            throw Err("La calificación debe ser de 1 a 5");
        var s = c.State.FindServicio(c.Me.IdProveedor, body.IdServicio);
        if (s is null || !s.Finalizado)
            throw Err(NoServicio);
        // One rating per service: rating it again replaces the earlier one.
        c.State.Calificaciones.RemoveAll(r => r.IdServicio == s.IdServicio && r.IdProveedor == c.Me.IdProveedor);
        c.State.Calificaciones.Add(new CalificacionRecord
        {
            IdServicio = s.IdServicio,
            IdProveedor = c.Me.IdProveedor,
            Puntuacion = body.Puntuacion,
            Comentarios = body.Comentarios,
            FechaRegistro = DateTime.Now,
        });
        return true;
    }
}
