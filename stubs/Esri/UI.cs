// Stand-in for ArcGIS Runtime's symbols, graphics and map view (Esri.ArcGISRuntime.Symbology, .UI,
// .UI.Controls): the map view is an Android view that keeps its map, graphics overlays, callout and
// viewpoint instead of drawing them; the host's tap on it raises GeoViewTapped.
using System;
using System.Collections.Generic;
using System.Drawing;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;

namespace Esri.ArcGISRuntime.Symbology
{
    public abstract class Symbol { }

    public enum SimpleLineSymbolStyle { Solid }

    public enum SimpleFillSymbolStyle { Solid, Cross }

    public class SimpleLineSymbol : Symbol
    {
        public SimpleLineSymbol(SimpleLineSymbolStyle style, Color color, double width)
        {
            Style = style;
            Color = color;
            Width = width;
        }

        public SimpleLineSymbolStyle Style { get; }
        public Color Color { get; }
        public double Width { get; }
    }

    public class SimpleFillSymbol : Symbol
    {
        public SimpleFillSymbol(SimpleFillSymbolStyle style, Color color, SimpleLineSymbol outline)
        {
            Style = style;
            Color = color;
            Outline = outline;
        }

        public SimpleFillSymbolStyle Style { get; }
        public Color Color { get; }
        public SimpleLineSymbol Outline { get; }
    }
}

namespace Esri.ArcGISRuntime.UI
{
    public class Graphic
    {
        public Graphic(Esri.ArcGISRuntime.Geometry.Geometry geometry, Symbol symbol)
        {
            Geometry = geometry;
            Symbol = symbol;
        }

        public Esri.ArcGISRuntime.Geometry.Geometry Geometry { get; }
        public Symbol Symbol { get; }
    }

    public class GraphicsOverlay
    {
        public IList<Graphic> Graphics { get; } = new List<Graphic>();
        public double Opacity { get; set; } = 1;
    }

    public class CalloutDefinition
    {
        public CalloutDefinition(string text, string detailText)
        {
            Text = text;
            DetailText = detailText;
        }

        public string Text { get; }
        public string DetailText { get; }
    }

    public class CalloutStyle
    {
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
    }

    public enum LocationDisplayAutoPanMode { Off, Recenter }

    public class LocationDisplay
    {
        public LocationDisplayAutoPanMode AutoPanMode { get; set; }
        /// <summary>
        /// Enabling has no effect here: no location source is started.
        /// </summary>
        public bool IsEnabled { get; set; }
    }

    public class MapViewInteractionOptions
    {
        public bool IsRotateEnabled { get; set; } = true;
    }
}

namespace Esri.ArcGISRuntime.UI.Controls
{
    public class GeoViewInputEventArgs : EventArgs
    {
        public GeoViewInputEventArgs(MapPoint location) { Location = location; }

        public MapPoint Location { get; }
    }

    public class MapView : Android.Views.View
    {
        public MapView() : base(Android.App.Application.Context) { }

        /// <summary>
        /// Setting Map neither loads nor draws it, unlike the real MapView, which loads an assigned
        /// map.
        /// </summary>
        public Map Map { get; set; }
        public LocationDisplay LocationDisplay { get; } = new LocationDisplay();
        public MapViewInteractionOptions InteractionOptions { get; set; } = new MapViewInteractionOptions();
        public IList<GraphicsOverlay> GraphicsOverlays { get; } = new List<GraphicsOverlay>();
        public CalloutStyle CalloutStyle { get; set; }
        public CalloutDefinition Callout { get; private set; }
        public MapPoint CalloutLocation { get; private set; }
        public Viewpoint Viewpoint { get; private set; }

        public event EventHandler<GeoViewInputEventArgs> GeoViewTapped;

        /// <summary>
        /// The callout and viewpoint are only stored: nothing is shown or navigated to, as the real
        /// view would do.
        /// </summary>
        public void ShowCalloutAt(MapPoint location, CalloutDefinition definition)
        {
            CalloutLocation = location;
            Callout = definition;
        }

        public void SetViewpoint(Viewpoint viewpoint) => Viewpoint = viewpoint;

        /// <summary>
        /// The host's tap at a location in the map's spatial reference.
        /// </summary>
        public void Tap(MapPoint location) => GeoViewTapped?.Invoke(this, new GeoViewInputEventArgs(location));
    }
}
