// Stand-in for the VelvoTec app's REST server (no real server behind it): JSON settings that match
// what the app's Newtonsoft.Json writes and reads (PascalCase out, any case in).
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace VelvoTec.Api;

public static class ApiJson
{
    public static readonly JsonSerializerOptions Options = Create();

    private static JsonSerializerOptions Create()
    {
        var options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            WriteIndented = false,
            // Spanish text stays readable (the answers are application/json, never HTML).
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };
        options.Converters.Add(new LenientTimeSpanConverter());
        options.Converters.Add(new LenientDateTimeConverter());
        return options;
    }
}

/// <summary>TimeSpan travels as "hh:mm:ss" (Newtonsoft's TimeSpan.ToString()); "hh:mm" is accepted too.</summary>
public sealed class LenientTimeSpanConverter : JsonConverter<TimeSpan>
{
    public override TimeSpan Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Null)
            return TimeSpan.Zero;
        if (reader.TokenType == JsonTokenType.String)
        {
            var text = reader.GetString();
            if (string.IsNullOrWhiteSpace(text))
                return TimeSpan.Zero;
            if (TimeSpan.TryParse(text.Trim(), CultureInfo.InvariantCulture, out var value))
                return value;
            if (DateTime.TryParse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var asDate))
                return asDate.TimeOfDay;
        }
        throw new JsonException("Hora no válida");
    }

    public override void Write(Utf8JsonWriter writer, TimeSpan value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString("c", CultureInfo.InvariantCulture));
}

/// <summary>DateTime in ISO 8601 (what Newtonsoft writes); other common forms are accepted when reading.</summary>
public sealed class LenientDateTimeConverter : JsonConverter<DateTime>
{
    private static readonly string[] LocalFormats =
    {
        "dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy HH:mm", "dd/MM/yyyy", "d/M/yyyy H:mm", "d/M/yyyy",
    };

    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.String)
        {
            // The clock time as written: "2026-12-22T00:00:00-06:00" is the 22nd, whatever the server's zone.
            if (reader.TryGetDateTimeOffset(out var iso))
                return iso.DateTime;
            var text = reader.GetString()?.Trim();
            if (string.IsNullOrEmpty(text))
                return default;
            if (DateTime.TryParseExact(text, LocalFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var local))
                return local;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var any))
                return any;
        }
        throw new JsonException("Fecha no válida");
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
}
