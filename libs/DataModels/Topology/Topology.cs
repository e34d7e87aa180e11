using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;

namespace Braroro.Elvovia.TC.Libs.DataModels.Topology
{
    public class Node
    {
        public uint Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Arc
    {
        public uint Code { get; set; }
        public uint StartNode { get; set; }
        public uint EndNode { get; set; }
        /// <summary>
        /// Metres.
        /// </summary>
        public float Length { get; set; }
    }

    /// <summary>
    /// One inner point of an arc's polyline, in Sequence order between its end nodes.
    /// </summary>
    public class ArcGeometry
    {
        public uint ArcCode { get; set; }
        public int Sequence { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// An arc with its inner points, as the map matching router loads it.
    /// </summary>
    public class TopographyArc : Arc
    {
        public List<GeographyPoint> Points { get; set; } = new List<GeographyPoint>();
    }

    public static class ArcNetwork
    {
        public static TopographyArc[] ToTopographyArcs(IEnumerable<Arc> arcs, IEnumerable<ArcGeometry> geometries)
        {
            var points = geometries.ToLookup(g => g.ArcCode);
            return arcs.Select(a => new TopographyArc
            {
                Code = a.Code,
                StartNode = a.StartNode,
                EndNode = a.EndNode,
                Length = a.Length,
                Points = points[a.Code].OrderBy(g => g.Sequence).Select(g => new GeographyPoint(g.Longitude, g.Latitude)).ToList()
            }).ToArray();
        }
    }
}
