using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;

namespace Braroro.Elvovia.TC.Libs.MapMatching.TomTom
{
    public class TomTomRoot
    {
        public int RouteId { get; set; }
        public string RouteName { get; set; }
        public string RouteStatus { get; set; }
        /// <summary>
        /// The whole-route path is read but never used for matching; only each segment's Shape is.
        /// </summary>
        public List<Point> RoutePathPoints { get; set; }
        public bool Passable { get; set; }
        public int RouteLength { get; set; }
        public int TravelTime { get; set; }
        public int DelayTime { get; set; }
        public int TypicalTravelTime { get; set; }
        public int Completeness { get; set; }
        public int RouteConfidence { get; set; }
        public int TypicalTravelTimeCoverage { get; set; }
        public List<DetailedSegment> DetailedSegments { get; set; }

        /// <summary>
        /// Parses to a JObject first, so the text "null" yields a null TomTomRoot rather than
        /// throwing here. Names are matched case-insensitively, and missing fields keep their
        /// defaults.
        /// </summary>
        public static TomTomRoot Deserialize(string json) =>
            JsonConvert.DeserializeObject<JObject>(json)?.ToObject<TomTomRoot>();
    }

    /// <summary>
    /// The shape points are cast straight to IGeographyPoint for the router, so Point must keep
    /// implementing it.
    /// </summary>
    public class Point : IGeographyPoint
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class DetailedSegment
    {
        public string OpenLrId { get; set; }
        public int CurrentSpeed { get; set; }
        public int RelativeSpeed { get; set; }
        public int TypicalSpeed { get; set; }
        public int Confidence { get; set; }
        public int OpenLrLength { get; set; }
        public int CoveredLength { get; set; }
        public List<Point> Shape { get; set; }
        /// <summary>
        /// These nullable fields may be absent from the report and stay null then.
        /// </summary>
        public long? SegmentId { get; set; }
        public int? AverageSpeed { get; set; }
        public int? SegmentLength { get; set; }
        /// <summary>
        /// Only a segment with shape points can be matched.
        /// </summary>
        public bool IsValid => Shape != null && Shape.Count > 0;
    }
}
