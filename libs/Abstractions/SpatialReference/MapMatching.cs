using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.DataModels.Topology;

namespace Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference
{
    public interface IGeographyPoint
    {
        double Latitude { get; }
        double Longitude { get; }
    }

    public class GeographyPoint : IGeographyPoint
    {
        public GeographyPoint(double longitude, double latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    /// <summary>
    /// Where one point lies on the network: Arc is 0 when no arc is near enough.
    /// </summary>
    public class MapMatchingResult
    {
        public uint Arc { get; set; }
        /// <summary>
        /// How far along the arc the projected point lies, 0 to 100.
        /// </summary>
        public double Percent { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// Matches points to the arcs of a loaded road network.
    /// </summary>
    public interface IMapMatchingRouter
    {
        bool IsInitialized { get; }

        /// <param name="maxArcDistance">Metres beyond which a point matches no arc.</param>
        void Load(double maxArcDistance, IEnumerable<Node> nodes, IEnumerable<TopographyArc> arcs);

        /// <summary>
        /// One result a point, in order.
        /// </summary>
        MapMatchingResult[] Resolve(IEnumerable<IGeographyPoint> points);
    }

    public interface ICoordinateConverter
    {
        /// <summary>
        /// Converts x, y pairs of the reference wkid to WGS84 longitude, latitude pairs.
        /// </summary>
        IEnumerable<double> ToWGS84(int wkid, double[] coordinates);
    }
}
