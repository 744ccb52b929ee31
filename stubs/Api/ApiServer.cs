// Stand-in for the VelvoTec app's REST server (no real server behind it): builds the web app,
// routes /{Controller} to the handlers and wraps every answer in the RootObject envelope (HTTP 200).
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace VelvoTec.Api;

public static class ApiServer
{
    public const string DefaultUrls = "http://127.0.0.1:5080";

    /// <summary>Builds the app. Arguments: --urls (default http://127.0.0.1:5080), --seed path.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
        });

        builder.Logging.ClearProviders();
        builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
        builder.Logging.AddFilter((_, level) => level >= LogLevel.Warning);

        if (string.IsNullOrWhiteSpace(builder.Configuration["urls"]))
            builder.WebHost.UseUrls(DefaultUrls);

        var state = ApiState.Load(builder.Configuration["seed"]);
        builder.Services.AddSingleton(state);

        var app = builder.Build();
        var routes = Controllers.Create();

        app.Map("/{controller}", (HttpContext ctx) => Dispatch(ctx, state, routes));
        app.MapFallback((HttpContext ctx) => Write(ctx, Fail(null, "Operación no válida")));

        app.Lifetime.ApplicationStarted.Register(() =>
            Mail.Log($"VelvoTec API (stand-in) escuchando en {string.Join(", ", app.Urls)} — semilla: {state.SeedSource}"));
        return app;
    }

    private static async Task Dispatch(HttpContext ctx, ApiState state, RouteTable routes)
    {
        RootObject envelope;
        try
        {
            var controller = ctx.Request.RouteValues["controller"] as string ?? "";
            if (!routes.TryGet(controller, ctx.Request.Method, out var endpoint))
            {
                envelope = Fail(null, "Operación no válida");
            }
            else
            {
                string body = "";
                if (!HttpMethods.IsGet(ctx.Request.Method) && !HttpMethods.IsHead(ctx.Request.Method))
                {
                    using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
                    body = await reader.ReadToEndAsync(ctx.RequestAborted);
                }
                var token = BearerToken(ctx.Request.Headers.Authorization.ToString());
                lock (state.Sync)
                {
                    var call = new Call(state, state.AccountForToken(token), ctx.Request.Query, body);
                    envelope = Run(endpoint, call);
                }
            }
        }
        catch (Exception ex)
        {
            Mail.Log($"ERROR {ctx.Request.Method} {ctx.Request.Path}: {ex.GetType().Name}: {ex.Message}");
            envelope = Fail(null, "Ocurrió un error en el servidor");
        }
        await Write(ctx, envelope);
    }

    private static RootObject Run(Endpoint endpoint, Call call)
    {
        if (endpoint.NeedsSession && call.Account is null)
            return Fail(endpoint.ResultType, "Sesión no válida, inicie sesión de nuevo");
        try
        {
            var result = endpoint.Handler(call);
            if (result is Paged paged)
                return new RootObject { Result = paged.Result, TotalPages = paged.TotalPages };
            return new RootObject { Result = result };
        }
        catch (ApiException ex)
        {
            return Fail(endpoint.ResultType, ex.Message);
        }
    }

    private static string? BearerToken(string header)
    {
        if (string.IsNullOrWhiteSpace(header))
            return null;
        header = header.Trim();
        return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : header;
    }

    internal static RootObject Fail(Type? resultType, string message) => new()
    {
        Error = true,
        ErrorDescription = message,
        Result = resultType is { IsValueType: true } ? Activator.CreateInstance(resultType) : null,
    };

    private static Task Write(HttpContext ctx, RootObject envelope)
    {
        ctx.Response.StatusCode = StatusCodes.Status200OK;
        return ctx.Response.WriteAsJsonAsync(envelope, ApiJson.Options);
    }
}

/// <summary>An error answer with its Spanish text.</summary>
public sealed class ApiException(string message) : Exception(message);

/// <summary>A page of a list: the answer also carries TotalPages.</summary>
public sealed record Paged(object Result, int TotalPages);

public sealed record Endpoint(bool NeedsSession, Type ResultType, Func<Call, object?> Handler);

public sealed class RouteTable
{
    private readonly Dictionary<string, Endpoint> _map = new(StringComparer.OrdinalIgnoreCase);

    private static string Key(string controller, string method) => controller + " " + method.ToUpperInvariant();

    public RouteTable Add<T>(string method, string controller, bool needsSession, Func<Call, T> handler)
    {
        _map[Key(controller, method)] = new Endpoint(needsSession, typeof(T), c => handler(c));
        return this;
    }

    public RouteTable Get<T>(string controller, Func<Call, T> handler, bool needsSession = true) => Add("GET", controller, needsSession, handler);
    public RouteTable Post<T>(string controller, Func<Call, T> handler, bool needsSession = true) => Add("POST", controller, needsSession, handler);
    public RouteTable Delete<T>(string controller, Func<Call, T> handler, bool needsSession = true) => Add("DELETE", controller, needsSession, handler);

    public bool TryGet(string controller, string method, out Endpoint endpoint)
        => _map.TryGetValue(Key(controller, method), out endpoint!);
}

/// <summary>One request as the handlers see it (already inside the state lock).</summary>
public sealed class Call(ApiState state, Account? account, IQueryCollection query, string body)
{
    public ApiState State { get; } = state;
    public Account? Account { get; } = account;
    /// <summary>The signed-in account (only in handlers that need a session).</summary>
    public Account Me => Account ?? throw new ApiException("Sesión no válida, inicie sesión de nuevo");
    public string RawBody { get; } = body;

    public bool Has(string name) => !string.IsNullOrWhiteSpace(query[name].ToString());

    public string? Text(string name)
    {
        var values = query[name];
        return values.Count == 0 ? null : values.ToString();
    }

    private static ApiException Invalid(string name) => new($"Parámetro no válido: {name}");

    public long Long(string name)
        => long.TryParse(Text(name)?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : throw Invalid(name);

    public int Int(string name, int fallback)
    {
        if (!Has(name))
            return fallback;
        return int.TryParse(Text(name)!.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : throw Invalid(name);
    }

    public bool Bool(string name) => OptionalBool(name) ?? throw Invalid(name);

    public bool? OptionalBool(string name)
    {
        if (!Has(name))
            return null;
        var text = Text(name)!.Trim();
        if (bool.TryParse(text, out var b))
            return b;
        return text switch { "1" => true, "0" => false, _ => throw Invalid(name) };
    }

    /// <summary>Invariant decimal ("1.5"); a lone decimal comma ("1,5") is accepted too.</summary>
    public decimal Decimal(string name)
    {
        var text = Text(name)?.Trim();
        if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
            return v;
        if (text is not null && text.Count(ch => ch == ',') == 1 && !text.Contains('.')
            && decimal.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            return v;
        throw Invalid(name);
    }

    /// <summary>The JSON body (an empty body gives an empty object).</summary>
    public T Body<T>() where T : class, new()
    {
        if (string.IsNullOrWhiteSpace(RawBody))
            return new T();
        try
        {
            return JsonSerializer.Deserialize<T>(RawBody, ApiJson.Options) ?? new T();
        }
        catch (JsonException)
        {
            throw new ApiException("Los datos enviados no son válidos");
        }
    }
}
