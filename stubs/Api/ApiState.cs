// Stand-in for the VelvoTec app's REST server (no real server behind it): the whole in-memory
// state. Every request locks Sync while it reads or changes it; tests may inspect it the same way.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;

namespace VelvoTec.Api;

/// <summary>A provider's account: the profile (User) plus what only the server knows.</summary>
public class Account : User
{
    public string Password { get; set; } = "";
    public bool PedidosUrgentes { get; set; }
}

/// <summary>A client's request; stays in the list after it is accepted (Pendiente = false).</summary>
public class SolicitudRecord : Solicitud
{
    public bool Pendiente { get; set; } = true;
    public long? IdProveedorAcepto { get; set; }
    public HashSet<long> RechazadaPor { get; set; } = new();
    public Tarifas? Tarifa { get; set; }
}

/// <summary>A service of a provider, with its materials, tariff and state flags.</summary>
public class ServicioRecord : Servicio
{
    public long IdProveedor { get; set; }
    public bool Finalizado { get; set; }
    /// <summary>Sticks once the quote was accepted, even if the status text changes later.</summary>
    public bool CotizacionAceptada { get; set; }
    public DateTime? FechaFinalizacion { get; set; }
    public Tarifas? Tarifa { get; set; }
}

public class NotificacionRecord : Notificaciones
{
    public long IdProveedor { get; set; }
}

public class CalificacionRecord : Calificacion
{
    public long IdProveedor { get; set; }
    public DateTime FechaRegistro { get; set; }
}

public class Visita
{
    public long IdVisita { get; set; }
    public long IdServicio { get; set; }
    public long IdProveedor { get; set; }
    public DateTime Fecha { get; set; }
    public TimeSpan Hora { get; set; }
    public DateTime FechaRegistro { get; set; }
}

public class Alerta
{
    public int IdAlerta { get; set; }
    public long IdServicio { get; set; }
    public long IdProveedor { get; set; }
    public DateTime FechaRegistro { get; set; }
}

/// <summary>Shape of seed.json.</summary>
public class SeedData
{
    public List<Account> Cuentas { get; set; } = new();
    public List<SolicitudRecord> Solicitudes { get; set; } = new();
    public List<ServicioRecord> Servicios { get; set; } = new();
    public List<Almacen> Almacenes { get; set; } = new();
    public List<ProductoInventario> Productos { get; set; } = new();
    public List<NotificacionRecord> Notificaciones { get; set; } = new();
    public List<Archivo> Archivos { get; set; } = new();
    public List<CalificacionRecord> Calificaciones { get; set; } = new();
}

public sealed class ApiState
{
    public const string EstatusCotizacionAceptada = "Cotización Aceptada";
    public const string EstatusFinalizado = "Servicio Finalizado";

    /// <summary>Lock this while reading or changing anything below.</summary>
    public object Sync { get; } = new();

    public string SeedSource { get; private set; } = "";
    public List<Account> Accounts { get; } = new();
    /// <summary>Session token -> IdProveedor (several tokens may live at once).</summary>
    public Dictionary<string, long> Tokens { get; } = new();
    public List<SolicitudRecord> Solicitudes { get; } = new();
    public List<ServicioRecord> Servicios { get; } = new();
    public List<Almacen> Almacenes { get; } = new();
    public List<ProductoInventario> Productos { get; } = new();
    public List<NotificacionRecord> Notificaciones { get; } = new();
    public List<Archivo> Archivos { get; } = new();
    public List<Visita> Visitas { get; } = new();
    public List<Alerta> Alertas { get; } = new();
    public List<CalificacionRecord> Calificaciones { get; } = new();

    // ---------- loading ----------

    /// <summary>Loads the seed from a file, or (path null) from seed.json beside the assembly,
    /// falling back to the copy embedded in the assembly.</summary>
    public static ApiState Load(string? seedPath)
    {
        string json;
        string source;
        if (!string.IsNullOrWhiteSpace(seedPath))
        {
            source = Path.GetFullPath(seedPath);
            if (!File.Exists(source))
                throw new FileNotFoundException($"No existe el archivo semilla {source}", source);
            json = File.ReadAllText(source);
        }
        else
        {
            source = Path.Combine(AppContext.BaseDirectory, "seed.json");
            if (File.Exists(source))
                json = File.ReadAllText(source);
            else
            {
                using var stream = typeof(ApiState).Assembly.GetManifestResourceStream("VelvoTec.Api.seed.json")
                    ?? throw new FileNotFoundException("No se encontró seed.json", source);
                using var reader = new StreamReader(stream);
                json = reader.ReadToEnd();
                source = "(embedded seed.json)";
            }
        }
        var seed = JsonSerializer.Deserialize<SeedData>(json, ApiJson.Options) ?? new SeedData();
        var state = FromSeed(seed);
        state.SeedSource = source;
        return state;
    }

    public static ApiState FromSeed(SeedData seed)
    {
        var state = new ApiState();
        state.Accounts.AddRange(seed.Cuentas);
        state.Solicitudes.AddRange(seed.Solicitudes);
        foreach (var s in seed.Servicios)
        {
            s.Materiales ??= new();
            s.Fotos ??= new();
            foreach (var m in s.Materiales)
                m.IdServicio = s.IdServicio;
            if (s.EstatusProveedorString == EstatusCotizacionAceptada)
                s.CotizacionAceptada = true;
            if (s.EstatusProveedorString == EstatusFinalizado || s.EstatusString == EstatusFinalizado)
                s.Finalizado = true;
            state.Servicios.Add(s);
        }
        state.Almacenes.AddRange(seed.Almacenes);
        foreach (var p in seed.Productos)
        {
            p.AlmacenString ??= seed.Almacenes.FirstOrDefault(a => a.IdAlmacen == p.IdAlmacen)?.Nombre;
            state.Productos.Add(p);
        }
        state.Notificaciones.AddRange(seed.Notificaciones);
        state.Archivos.AddRange(seed.Archivos);
        state.Calificaciones.AddRange(seed.Calificaciones);
        return state;
    }

    // ---------- helpers (call them while holding Sync) ----------

    public Account? FindAccount(string? correo)
    {
        if (string.IsNullOrWhiteSpace(correo))
            return null;
        var c = correo.Trim();
        return Accounts.FirstOrDefault(a => string.Equals(a.Correo?.Trim(), c, StringComparison.OrdinalIgnoreCase));
    }

    public Account? AccountForToken(string? token)
    {
        if (string.IsNullOrWhiteSpace(token) || !Tokens.TryGetValue(token.Trim(), out var id))
            return null;
        return Accounts.FirstOrDefault(a => a.IdProveedor == id);
    }

    public string IssueToken(Account account)
    {
        var token = Guid.NewGuid().ToString("N");
        Tokens[token] = account.IdProveedor;
        return token;
    }

    public ServicioRecord? FindServicio(long idProveedor, long idServicio)
        => Servicios.FirstOrDefault(s => s.IdServicio == idServicio && s.IdProveedor == idProveedor);

    public static bool IsQuoteAccepted(ServicioRecord s)
        => s.CotizacionAceptada || s.EstatusProveedorString == EstatusCotizacionAceptada;

    /// <summary>Materials can change unless the quote was accepted or the service is finished.</summary>
    public static bool IsEditable(ServicioRecord s) => !IsQuoteAccepted(s) && !s.Finalizado;

    /// <summary>Changes the provider status text, remembering an accepted quote.</summary>
    public static void SetEstatusProveedor(ServicioRecord s, string estatus)
    {
        if (IsQuoteAccepted(s))
            s.CotizacionAceptada = true;
        s.EstatusProveedorString = estatus;
    }

    // Ids only grow (a deleted material's id is never handed out again).
    private long _lastProveedorId, _lastMaterialId, _lastVisitaId;
    private int _lastAlertaId;

    private static long Next(ref long last, IEnumerable<long> existing)
    {
        last = Math.Max(last, existing.DefaultIfEmpty(0).Max()) + 1;
        return last;
    }

    public long NextProveedorId() => Next(ref _lastProveedorId, Accounts.Select(a => a.IdProveedor));
    public long NextMaterialId() => Next(ref _lastMaterialId, Servicios.SelectMany(s => s.Materiales).Select(m => m.IdServicioMaterial));
    public long NextVisitaId() => Next(ref _lastVisitaId, Visitas.Select(v => v.IdVisita));

    public int NextAlertaId()
    {
        long last = _lastAlertaId;
        var id = (int)Next(ref last, Alertas.Select(a => (long)a.IdAlerta));
        _lastAlertaId = id;
        return id;
    }

    /// <summary>8 characters, letters and digits (at least one of each), no look-alikes (0/O, 1/l/I).</summary>
    public static string GeneratePassword()
    {
        const string letters = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ";
        const string digits = "23456789";
        const string all = letters + digits;
        while (true)
        {
            var chars = new char[8];
            for (int i = 0; i < chars.Length; i++)
                chars[i] = all[RandomNumberGenerator.GetInt32(all.Length)];
            var text = new string(chars);
            if (text.Any(char.IsLetter) && text.Any(char.IsDigit))
                return text;
        }
    }

    private static readonly string[] FechaFormats = { "dd/MM/yyyy HH:mm", "dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy", "d/M/yyyy H:mm" };

    /// <summary>Parses the app's "dd/MM/yyyy HH:mm" date strings (null when unparseable).</summary>
    public static DateTime? ParseFecha(string? text)
        => DateTime.TryParseExact(text?.Trim(), FechaFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
}
