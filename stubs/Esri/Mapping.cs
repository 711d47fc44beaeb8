// Stand-in for ArcGIS Runtime's maps and data (Esri.ArcGISRuntime, .Mapping, .Data): a map from a
// basemap, from a web map's JSON address or from a mobile map package (a zip of .mmap maps in the
// same JSON). Loading reads the operational layers' feature collections of polygons with their
// attributes, and fails as the real one does when the source can't be read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;

namespace Esri.ArcGISRuntime
{
    public enum LoadStatus { Loaded, Loading, FailedToLoad, NotLoaded }
}

namespace Esri.ArcGISRuntime.Data
{
    public class Feature
    {
        internal Feature(Esri.ArcGISRuntime.Geometry.Geometry geometry, IDictionary<string, object> attributes)
        {
            Geometry = geometry;
            Attributes = attributes;
        }

        public Esri.ArcGISRuntime.Geometry.Geometry Geometry { get; }
        public IDictionary<string, object> Attributes { get; }

        public object GetAttributeValue(string fieldName) => Attributes[fieldName];
    }

    public class FeatureCollectionTable
    {
        internal FeatureCollectionTable(IEnumerable<Feature> features)
        {
            Features = features.ToList();
            FeatureLayer = new Mapping.FeatureLayer(this);
        }

        internal IReadOnlyList<Feature> Features { get; }
        public Mapping.FeatureLayer FeatureLayer { get; }
    }

    public class FeatureCollection
    {
        public IList<FeatureCollectionTable> Tables { get; } = new List<FeatureCollectionTable>();
    }

    public class QueryParameters
    {
        public string WhereClause { get; set; }
    }

    public class FeatureQueryResult : IEnumerable<Feature>
    {
        readonly List<Feature> features;

        internal FeatureQueryResult(IEnumerable<Feature> features) { this.features = features.ToList(); }

        public IEnumerator<Feature> GetEnumerator() => features.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Esri.ArcGISRuntime.Mapping
{
    public enum SelectionMode { New }

    public class Basemap
    {
        Basemap(string title) { Title = title; }

        internal string Title { get; }

        public static Basemap CreateTopographic() => new Basemap("Topographic");
    }

    public class Viewpoint
    {
        public Viewpoint(MapPoint center, double scale)
        {
            TargetGeometry = center;
            TargetScale = scale;
        }

        public Esri.ArcGISRuntime.Geometry.Geometry TargetGeometry { get; }
        public double TargetScale { get; }
    }

    public abstract class Layer
    {
        public string Id { get; internal set; }
        internal JsonNode Json { get; set; }
    }

    public class FeatureCollectionLayer : Layer
    {
        public FeatureCollectionLayer(FeatureCollection featureCollection) { FeatureCollection = featureCollection; }

        public FeatureCollection FeatureCollection { get; }
    }

    public class FeatureLayer : Layer
    {
        readonly FeatureCollectionTable table;
        List<Feature> selected = new List<Feature>();

        internal FeatureLayer(FeatureCollectionTable table) { this.table = table; }

        /// <summary>
        /// Selects the features that the where clause picks; "1=1" picks every one.
        /// </summary>
        public Task<FeatureQueryResult> SelectFeaturesAsync(QueryParameters parameters, SelectionMode mode)
        {
            // Only "1=1" is accepted, and every other where clause throws NotSupportedException.
            // The real layer evaluates the SQL where clause. The mode argument is ignored.
            if (parameters.WhereClause != "1=1")
            {
                throw new NotSupportedException("Where clause " + parameters.WhereClause);
            }
            selected = table.Features.ToList();
            return Task.FromResult(new FeatureQueryResult(selected));
        }

        public Task<FeatureQueryResult> GetSelectedFeaturesAsync() => Task.FromResult(new FeatureQueryResult(selected));
    }

    public class LayerCollection : List<Layer>
    {
        public Layer this[string id] => this.First(layer => layer.Id == id);
    }

    public class Map
    {
        static readonly HttpClient http = new HttpClient();
        readonly Uri uri;
        string json;

        public Map(Basemap basemap) { Basemap = basemap; }

        public Map(Uri webMapUri) { uri = webMapUri; }

        internal Map(string json) { this.json = json; }

        public Basemap Basemap { get; }
        public LayerCollection OperationalLayers { get; } = new LayerCollection();
        public LoadStatus LoadStatus { get; private set; } = LoadStatus.NotLoaded;

        /// <summary>
        /// Online content (the basemap, a web map over http) needs the device's connection.
        /// </summary>
        public async Task LoadAsync()
        {
            if (LoadStatus == LoadStatus.Loaded)
            {
                return;
            }
            LoadStatus = LoadStatus.Loading;
            try
            {
                if ((Basemap != null || uri != null && !uri.IsFile) && !Android.Host.Online)
                {
                    throw new HttpRequestException("No connection");
                }
                if (uri != null)
                {
                    json = uri.IsFile ? await File.ReadAllTextAsync(uri.LocalPath) : await http.GetStringAsync(uri);
                }
                if (json != null)
                {
                    ReadOperationalLayers(JsonNode.Parse(json));
                }
                LoadStatus = LoadStatus.Loaded;
            }
            catch (Exception)
            {
                LoadStatus = LoadStatus.FailedToLoad;
                throw;
            }
        }

        void ReadOperationalLayers(JsonNode webMap)
        {
            foreach (var layerJson in webMap["operationalLayers"].AsArray())
            {
                var collection = new FeatureCollection();
                foreach (var table in layerJson["featureCollection"]["layers"].AsArray())
                {
                    var featureSet = table["featureSet"];
                    var spatialReference = new SpatialReference((int?)featureSet["spatialReference"]?["wkid"] ?? 102100);
                    // Every attribute value is kept as its JSON text (a string, or null), not as a
                    // typed number or date as in ArcGIS Runtime. A feature set without a spatial
                    // reference is read as 102100.
                    collection.Tables.Add(new FeatureCollectionTable(featureSet["features"].AsArray().Select(feature => new Feature(
                        new Polygon(feature["geometry"]["rings"].AsArray().Select(ring => ring.AsArray()
                            .Select(xy => new MapPoint((double)xy[0], (double)xy[1], spatialReference))), spatialReference),
                        feature["attributes"].AsObject().ToDictionary(a => a.Key, a => (object)a.Value?.ToString())))));
                }
                OperationalLayers.Add(new FeatureCollectionLayer(collection) { Id = (string)layerJson["id"], Json = layerJson.DeepClone() });
            }
        }

        /// <summary>
        /// Only the operational layers' JSON as read and the basemap's title are written, far less
        /// than the real web map JSON.
        /// </summary>
        public string ToJson()
        {
            var webMap = new JsonObject
            {
                ["operationalLayers"] = new JsonArray(OperationalLayers.Select(layer => layer.Json?.DeepClone()).ToArray())
            };
            if (Basemap != null)
            {
                webMap["baseMap"] = new JsonObject { ["title"] = Basemap.Title };
            }
            return webMap.ToJsonString();
        }
    }

    public class MobileMapPackage
    {
        MobileMapPackage(IReadOnlyList<Map> maps) { Maps = maps; }

        public IReadOnlyList<Map> Maps { get; }

        /// <summary>
        /// Reads the package's .mmap maps; a file that is not a package throws.
        /// </summary>
        public static async Task<MobileMapPackage> OpenAsync(string path)
        {
            var maps = new List<Map>();
            using (var package = ZipFile.OpenRead(path))
            {
                foreach (var entry in package.Entries.Where(e => e.Name.EndsWith(".mmap")))
                {
                    using (var reader = new StreamReader(entry.Open()))
                    {
                        maps.Add(new Map(await reader.ReadToEndAsync()));
                    }
                }
            }
            return new MobileMapPackage(maps);
        }
    }
}
