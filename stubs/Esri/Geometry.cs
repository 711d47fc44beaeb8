// Stand-in for ArcGIS Runtime's geometry (Esri.ArcGISRuntime.Geometry): points and polygons,
// projection between WGS84 and Web Mercator through ProjNET, and Contains through NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace Esri.ArcGISRuntime.Geometry
{
    public class SpatialReference
    {
        public SpatialReference(int wkid) { Wkid = wkid; }

        public int Wkid { get; }

        // 102100 and 102113 are the older ids of Web Mercator.
        internal bool IsWebMercator => Wkid == 3857 || Wkid == 102100 || Wkid == 102113;
    }

    public static class SpatialReferences
    {
        public static SpatialReference Wgs84 { get; } = new SpatialReference(4326);
        public static SpatialReference WebMercator { get; } = new SpatialReference(3857);
    }

    public abstract class Geometry
    {
        protected Geometry(SpatialReference spatialReference) { SpatialReference = spatialReference; }

        public SpatialReference SpatialReference { get; }
    }

    public class MapPoint : Geometry
    {
        public MapPoint(double x, double y, SpatialReference spatialReference) : base(spatialReference)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public class Polygon : Geometry
    {
        public Polygon(IEnumerable<IEnumerable<MapPoint>> parts, SpatialReference spatialReference) : base(spatialReference)
        {
            Parts = parts.Select(p => (IReadOnlyList<MapPoint>)p.ToList()).ToList();
        }

        public IReadOnlyList<IReadOnlyList<MapPoint>> Parts { get; }
    }

    public static class GeometryEngine
    {
        static readonly MathTransform toWebMercator = new CoordinateTransformationFactory()
            .CreateFromCoordinateSystems(GeographicCoordinateSystem.WGS84, ProjectedCoordinateSystem.WebMercator).MathTransform;
        static readonly GeometryFactory factory = new GeometryFactory();

        /// <summary>
        /// Projects a point between WGS84 and Web Mercator.
        /// </summary>
        public static Geometry Project(Geometry geometry, SpatialReference outputSpatialReference)
        {
            // Unlike GeometryEngine.Project in ArcGIS Runtime, which projects any geometry between
            // many spatial references, this stub casts to MapPoint, so a polygon throws
            // InvalidCastException, and it only projects between WGS84 (4326) and Web Mercator.
            // Any other pair of ids throws ArgumentException.
            var point = (MapPoint)geometry;
            var from = point.SpatialReference;
            if (from.Wkid == outputSpatialReference.Wkid || from.IsWebMercator && outputSpatialReference.IsWebMercator)
            {
                return point;
            }
            MathTransform transform;
            if (from.Wkid == 4326 && outputSpatialReference.IsWebMercator)
            {
                transform = toWebMercator;
            }
            else if (from.IsWebMercator && outputSpatialReference.Wkid == 4326)
            {
                transform = toWebMercator.Inverse();
            }
            else
            {
                throw new ArgumentException("No projection from " + from.Wkid + " to " + outputSpatialReference.Wkid);
            }
            var (x, y) = transform.Transform(point.X, point.Y);
            return new MapPoint(x, y, outputSpatialReference);
        }

        public static bool Contains(Geometry geometry1, Geometry geometry2)
        {
            return ToTopology(geometry1).Contains(ToTopology(geometry2));
        }

        static NetTopologySuite.Geometries.Geometry ToTopology(Geometry geometry)
        {
            if (geometry is MapPoint point)
            {
                return factory.CreatePoint(new Coordinate(point.X, point.Y));
            }
            // Only points and polygons are converted here: any other geometry throws
            // InvalidCastException, while the real Contains accepts every geometry type.
            var rings = ((Polygon)geometry).Parts
                .Select(part => factory.CreateLinearRing(part.Select(p => new Coordinate(p.X, p.Y)).ToArray()))
                .ToArray();
            return factory.CreatePolygon(rings[0], rings.Skip(1).ToArray());
        }
    }
}
