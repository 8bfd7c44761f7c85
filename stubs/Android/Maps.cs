// Stand-in for Google Play Services Maps (Android.Gms.Maps): a map that keeps its markers and its camera, drawing nothing.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public class MapFragment : Fragment
    {
        public GoogleMap Map { get; } = new GoogleMap();
    }

    public class UiSettings
    {
        public bool ZoomControlsEnabled { get; set; }
    }

    public class GoogleMap
    {
        internal readonly List<Marker> Markers = new List<Marker>();

        public UiSettings UiSettings { get; } = new UiSettings();
        public CameraPosition CameraPosition { get; private set; }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker { Title = options.Title, Position = options.Position ?? throw new ArgumentException("Position must be specified"), Hue = options.Hue };
            Markers.Add(marker);
            return marker;
        }

        /// <summary>
        /// The camera takes the update's position at once and keeps it, and nothing is drawn. Only
        /// updates made by NewCameraPosition carry a position.
        /// </summary>
        public void MoveCamera(CameraUpdate update) => CameraPosition = update.Position;
    }

    public class CameraUpdate
    {
        internal CameraPosition Position;
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition camera) => new CameraUpdate { Position = camera };
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng
    {
        public readonly double Latitude, Longitude;

        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }

    public class BitmapDescriptor
    {
        internal float Hue;
    }

    public static class BitmapDescriptorFactory
    {
        public const float HueRed = 0, HueBlue = 240, HueYellow = 60;

        public static BitmapDescriptor DefaultMarker(float hue) => new BitmapDescriptor { Hue = hue };
    }

    public class MarkerOptions
    {
        internal string Title;
        internal LatLng Position;
        internal float Hue;

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Hue = icon.Hue;
            return this;
        }

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }
    }

    public class Marker
    {
        public string Title { get; internal set; }
        public LatLng Position { get; internal set; }
        internal float Hue;
    }

    public class CameraPosition
    {
        public LatLng Target;
        public float Zoom;

        public static Builder InvokeBuilder() => new Builder();

        public class Builder
        {
            readonly CameraPosition camera = new CameraPosition();

            public Builder Target(LatLng target)
            {
                camera.Target = target;
                return this;
            }

            public Builder Zoom(float zoom)
            {
                camera.Zoom = zoom;
                return this;
            }

            /// <summary>
            /// Build hands back the builder's single CameraPosition, so Target or Zoom set
            /// afterwards also change a position already built. The Maps library returns a new
            /// immutable one.
            /// </summary>
            public CameraPosition Build() => camera;
        }
    }
}
