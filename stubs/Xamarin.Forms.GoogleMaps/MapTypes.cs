// Stand-in for the Xamarin.Forms.GoogleMaps package: pins, positions, spans and icons as plain data
// (only the members this app calls).

namespace Xamarin.Forms.GoogleMaps
{
    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Pin
    {
        public PinType Type { get; set; }
        public string Label { get; set; }
        public Position Position { get; set; }
        public bool IsDraggable { get; set; }
        public BitmapDescriptor Icon { get; set; }
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        Distance(double meters) => Meters = meters;

        public double Meters { get; }

        public static Distance FromMeters(double meters) => new Distance(meters);
    }

    public sealed class MapSpan
    {
        MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    /// <summary>A pin icon; the stand-in keeps the view it was made from and never renders it.</summary>
    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(View view) => View = view;

        public View View { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromView(View view) =>
            new BitmapDescriptor(view ?? throw new System.ArgumentNullException(nameof(view)));
    }
}
