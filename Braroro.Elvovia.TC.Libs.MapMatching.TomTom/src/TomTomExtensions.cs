using System;
using System.Linq;
using System.Xml.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;

namespace Braroro.Elvovia.TC.Libs.MapMatching.TomTom
{
    public static class TomTomExtensions
    {
        /// <summary>
        /// Each segment becomes one result, in the order of DetailedSegments. A null TomTomRoot or
        /// a missing DetailedSegments or Shape list throws instead of giving an empty array.
        /// </summary>
        public static SegmentResult[] ResolveTomTom(this IMapMatchingRouter matchingRouter, string json)  =>
            TomTomRoot.Deserialize(json)
                .DetailedSegments
                .Select(segment => matchingRouter.ResolveTomTom(segment))
                .ToArray();

        /// <summary>
        /// One result a shape point of the segment, in order.
        /// </summary>
        public static SegmentResult ResolveTomTom(this IMapMatchingRouter matchingRouter, DetailedSegment segment) =>
            new SegmentResult(
                segment.OpenLrId,
                matchingRouter.Resolve(segment.Shape.Cast<IGeographyPoint>()));
    }

    public class SegmentResult
    {
        /// <summary>
        /// Kept for XmlSerializer, which needs a parameterless constructor.
        /// </summary>
        public SegmentResult()
        {
        }

        public SegmentResult(string openLrId, MapMatchingResult[] shape)
        {
            OpenLrId = openLrId;
            // Shape must be non-null because the matcher result feeds XML output directly.
            Shape = shape ?? throw new ArgumentNullException(nameof(shape));
        }

        [XmlAttribute]
        public string OpenLrId { get; set; }

        public MapMatchingResult[] Shape { get; set; }
    }
}
