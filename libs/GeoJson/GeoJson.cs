using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Braroro.Italia.TC.Libs.GeoJson
{
    /// <summary>
    /// A GeoJSON geometry: its JSON form is {"type": ..., "coordinates": ...}, and reading it gives
    /// back the geometry of that type.
    /// </summary>
    [JsonConverter(typeof(GeoGeometryConverter))]
    public abstract class GeoGeometry
    {
        [JsonProperty("type")]
        public abstract string Type { get; }
    }

    public class GeoPoint : GeoGeometry
    {
        public GeoPoint()
        {
        }

        public GeoPoint(List<double> coordinates)
        {
            Coordinates = coordinates;
        }

        public override string Type => "Point";

        /// <summary>
        /// Longitude, latitude.
        /// </summary>
        [JsonProperty("coordinates")]
        public List<double> Coordinates { get; set; }
    }

    public class GeoLineString : GeoGeometry
    {
        public GeoLineString()
        {
        }

        public GeoLineString(List<List<double>> coordinates)
        {
            Coordinates = coordinates;
        }

        public override string Type => "LineString";

        [JsonProperty("coordinates")]
        public List<List<double>> Coordinates { get; set; }
    }

    internal class GeoGeometryConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(System.Type objectType) => typeof(GeoGeometry).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            var json = JObject.Load(reader);
            GeoGeometry geometry = (string)json["type"] == "LineString" ? new GeoLineString() : new GeoPoint();
            serializer.Populate(json.CreateReader(), geometry);
            return geometry;
        }

        public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer) =>
            throw new System.NotSupportedException();
    }

    /// <summary>
    /// A GeoJSON position.
    /// </summary>
    public class Point
    {
        public Point(double longitude, double latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }

        public Point(IGeographyPoint point)
            : this(point.Longitude, point.Latitude)
        {
        }

        public double Longitude { get; }
        public double Latitude { get; }

        public List<double> ToList() => new List<double> { Longitude, Latitude };
    }
}
