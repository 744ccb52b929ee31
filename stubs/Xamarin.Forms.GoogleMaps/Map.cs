// Stand-in for the Xamarin.Forms.GoogleMaps package: only the members this app calls; no map is drawn.
// The view lays out like any other View and keeps its pins, flags and visible region as real state.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    public class Map : View
    {
        public static readonly BindableProperty HasRotationEnabledProperty =
            BindableProperty.Create(nameof(HasRotationEnabled), typeof(bool), typeof(Map), true);

        public static readonly BindableProperty HasScrollEnabledProperty =
            BindableProperty.Create(nameof(HasScrollEnabled), typeof(bool), typeof(Map), true);

        public static readonly BindableProperty HasZoomEnabledProperty =
            BindableProperty.Create(nameof(HasZoomEnabled), typeof(bool), typeof(Map), true);

        static readonly BindablePropertyKey VisibleRegionPropertyKey =
            BindableProperty.CreateReadOnly(nameof(VisibleRegion), typeof(MapSpan), typeof(Map), null);

        public static readonly BindableProperty VisibleRegionProperty = VisibleRegionPropertyKey.BindableProperty;

        readonly ObservableCollection<Pin> _pins = new ObservableCollection<Pin>();

        public IList<Pin> Pins => _pins;

        public bool HasRotationEnabled
        {
            get => (bool)GetValue(HasRotationEnabledProperty);
            set => SetValue(HasRotationEnabledProperty, value);
        }

        public bool HasScrollEnabled
        {
            get => (bool)GetValue(HasScrollEnabledProperty);
            set => SetValue(HasScrollEnabledProperty, value);
        }

        public bool HasZoomEnabled
        {
            get => (bool)GetValue(HasZoomEnabledProperty);
            set => SetValue(HasZoomEnabledProperty, value);
        }

        /// <summary>The region last passed to MoveToRegion; null until then.</summary>
        public MapSpan VisibleRegion => (MapSpan)GetValue(VisibleRegionProperty);

        public event EventHandler<MapClickedEventArgs> MapClicked;

        /// <summary>Records the region as visible. The animate flag has no effect since nothing is drawn.</summary>
        public void MoveToRegion(MapSpan region, bool animate = true)
        {
            if (region == null)
                throw new ArgumentNullException(nameof(region));
            SetValue(VisibleRegionPropertyKey, region);
        }

        /// <summary>Raises MapClicked; a host stand-in calls it when the user taps the map.</summary>
        public void SendMapClicked(Position point) => MapClicked?.Invoke(this, new MapClickedEventArgs(point));
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position point) => Point = point;

        public Position Point { get; }
    }
}
