// Stand-in for the Xam.Plugin.Geolocator package: only the members this app calls.
// The "device" position comes from the environment variable VELVOTEC_POSITION ("lat,lon",
// invariant culture). Unset or malformed means no fix, and GetPositionAsync throws.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        Task<Position> GetPositionAsync(TimeSpan? timeout = null);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        static readonly Lazy<IGeolocator> Instance = new Lazy<IGeolocator>(() => new EnvironmentGeolocator());

        public static IGeolocator Current => Instance.Value;
    }

    sealed class EnvironmentGeolocator : IGeolocator
    {
        const string Variable = "VELVOTEC_POSITION";

        // The answer is immediate, so the timeout is never reached.
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null)
        {
            if (timeout.HasValue && timeout.Value <= TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(timeout), "Timeout must be positive.");

            var text = Environment.GetEnvironmentVariable(Variable);
            if (!TryParse(text, out var latitude, out var longitude))
                throw new TimeoutException($"No position fix: {Variable} is unset or not \"lat,lon\".");

            return Task.FromResult(new Position { Latitude = latitude, Longitude = longitude });
        }

        static bool TryParse(string text, out double latitude, out double longitude)
        {
            latitude = longitude = 0;
            var parts = text?.Split(',');
            return parts != null && parts.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out longitude)
                && latitude >= -90 && latitude <= 90
                && longitude >= -180 && longitude <= 180;
        }
    }
}
