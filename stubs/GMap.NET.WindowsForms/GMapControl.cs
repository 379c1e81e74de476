// Stand-in for the GMap.NET.WindowsForms library (not served by the package registry).
// A map control is a renderer: this one keeps what the screens give it and fetches and draws no map.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GMap.NET.MapProviders;
using GMap.NET.WindowsForms.ToolTips;

namespace GMap.NET
{
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng) { Lat = lat; Lng = lng; }
        public double Lat { get; set; }
        public double Lng { get; set; }
    }

    public enum AccessMode { ServerOnly, ServerAndCache, CacheOnly }

    public class GMaps
    {
        public AccessMode Mode { get; set; }
    }
}

namespace GMap.NET.MapProviders
{
    public class GMapProvider
    {
        public GMapProvider(string name) { Name = name; }
        public string Name { get; }
    }

    public static class GMapProviders
    {
        public static readonly GMapProvider GoogleMap = new GMapProvider("GoogleMap");
        public static readonly GMapProvider BingHybridMap = new GMapProvider("BingHybridMap");
    }
}

namespace GMap.NET.WindowsForms.Markers
{
    // The screens name this namespace in their usings and take no type from it.
    internal static class MarkersNamespace
    {
    }
}

namespace GMap.NET.WindowsForms.ToolTips
{
    public class GMapToolTip
    {
        public GMapToolTip(GMapMarker marker) { Marker = marker; }
        public GMapMarker Marker { get; }
    }

    public class GMapRoundedToolTip : GMapToolTip
    {
        public GMapRoundedToolTip(GMapMarker marker) : base(marker) { }
    }
}

namespace GMap.NET.WindowsForms
{
    public enum MarkerTooltipMode { OnMouseOver, Never, Always }

    public delegate void MarkerClick(GMapMarker item, MouseEventArgs e);

    public delegate void MapZoomChanged();

    /// <summary>
    /// GMap.NET declares GMapMarker abstract, so screens must use a subclass. This stub class can
    /// be created directly.
    /// </summary>
    public class GMapMarker
    {
        public GMapMarker(PointLatLng pos) { Position = pos; }
        public PointLatLng Position { get; set; }
        public Point LocalPosition { get; set; }
        public Size Size { get; set; }
        public GMapToolTip ToolTip { get; set; }
        public string ToolTipText { get; set; }
        public MarkerTooltipMode ToolTipMode { get; set; }
        public virtual void OnRender(Graphics g) { }
    }

    public class GMapRoute
    {
        public GMapRoute(IEnumerable<PointLatLng> points, string name)
        {
            Points = new List<PointLatLng>(points);
            Name = name;
        }
        public List<PointLatLng> Points { get; }
        public string Name { get; }
        public Pen Stroke { get; } = new Pen(Color.MidnightBlue, 5);
    }

    public class GMapOverlay
    {
        public GMapOverlay(GMapControl control, string id) { Control = control; Id = id; }
        public GMapControl Control { get; }
        public string Id { get; }
        public ObservableCollection<GMapMarker> Markers { get; } = new ObservableCollection<GMapMarker>();
        public ObservableCollection<GMapRoute> Routes { get; } = new ObservableCollection<GMapRoute>();
    }

    public class GMapControl : UserControl
    {
        private double zoom;

        public event MarkerClick OnMarkerClick;
        public event MapZoomChanged OnMapZoomChanged;

        public ObservableCollection<GMapOverlay> Overlays { get; } = new ObservableCollection<GMapOverlay>();
        public GMaps Manager { get; } = new GMaps();
        public GMapProvider MapProvider { get; set; }
        public PointLatLng Position { get; set; }
        public int MinZoom { get; set; }
        public int MaxZoom { get; set; }
        public MouseButtons DragButton { get; set; }
        public bool MarkersEnabled { get; set; }
        public bool RoutesEnabled { get; set; }
        public bool CanDragMap { get; set; }

        public double Zoom
        {
            get { return zoom; }
            set
            {
                if (zoom == value) return;
                zoom = value;
                OnMapZoomChanged?.Invoke();
            }
        }

        /// <summary>No place is looked up; the position stays as it is.</summary>
        public void SetCurrentPositionByKeywords(string keys) { }

        /// <summary>Centres the map on the middle of the named overlay's markers.</summary>
        public bool ZoomAndCenterMarkers(string overlayId)
        {
            List<GMapMarker> markers = Overlays.Where(o => o.Id == overlayId).SelectMany(o => o.Markers).Where(m => m != null).ToList();
            if (markers.Count == 0) return false;
            // Only Position changes here. GMap.NET also sets Zoom so that all markers fit, raising
            // its zoom event, and centres on their bounding box. This stub keeps Zoom as it is,
            // raises no event and centres on the plain mean of the markers' latitudes and
            // longitudes.
            Position = new PointLatLng(markers.Average(m => m.Position.Lat), markers.Average(m => m.Position.Lng));
            return true;
        }
    }
}
