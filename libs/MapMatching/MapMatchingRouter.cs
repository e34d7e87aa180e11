using System;
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Braroro.Elvovia.TC.Libs.DataLayer.Topology;
using Braroro.Elvovia.TC.Libs.DataModels.Topology;

namespace Braroro.Elvovia.TC.Libs.MapMatching
{
    /// <summary>
    /// Matches each point to the nearest arc polyline within the maximum distance, on a local
    /// plane around the point.
    /// </summary>
    public class MapMatchingRouter : IMapMatchingRouter
    {
        /// <summary>
        /// Mean Earth radius in metres times π/180: about 111195 m per degree of latitude, used as
        /// a flat-plane scale around each point.
        /// </summary>
        private const double MetresPerDegree = 6371000 * Math.PI / 180;
        private (uint Code, IGeographyPoint[] Line)[] arcs = Array.Empty<(uint, IGeographyPoint[])>();
        private double maxArcDistance;

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Keeps each arc's polyline: start node, geometry points, end node.
        /// </summary>
        public void Load(double maxArcDistance, IEnumerable<Node> nodes, IEnumerable<TopographyArc> arcs)
        {
            // Node ids must be unique, as ToDictionary throws on a duplicate.
            var points = nodes.ToDictionary(n => n.Id, n => (IGeographyPoint)new GeographyPoint(n.Longitude, n.Latitude));
            // Arcs whose start or end node is not loaded are dropped without notice, so they can
            // never be matched.
            this.arcs = arcs
                .Where(a => points.ContainsKey(a.StartNode) && points.ContainsKey(a.EndNode))
                .Select(a => (a.Code, a.Points.Prepend(points[a.StartNode]).Append(points[a.EndNode]).ToArray()))
                .ToArray();
            this.maxArcDistance = maxArcDistance;
            IsInitialized = true;
        }

        /// <summary>
        /// Each point is matched on its own, and results keep the input order.
        /// </summary>
        public MapMatchingResult[] Resolve(IEnumerable<IGeographyPoint> points) => points.Select(Match).ToArray();

        private MapMatchingResult Match(IGeographyPoint point)
        {
            var result = new MapMatchingResult { Latitude = point.Latitude, Longitude = point.Longitude };
            // Only arcs within maxArcDistance metres can match; if none does, the result keeps the
            // input coordinates and no arc.
            var best = maxArcDistance;
            // A degree of longitude shrinks by cos(latitude): at 60° it spans about 55598 m
            // instead of 111195 m.
            var cos = Math.Cos(point.Latitude * Math.PI / 180);
            foreach (var (code, line) in arcs)
            {
                // Metres east and north of the point.
                var xy = line.Select(p => ((p.Longitude - point.Longitude) * MetresPerDegree * cos, (p.Latitude - point.Latitude) * MetresPerDegree)).ToArray();
                double length = 0, along = 0, nearest = double.MaxValue, x = 0, y = 0;
                for (var i = 0; i + 1 < xy.Length; i++)
                {
                    var (ax, ay) = xy[i];
                    double dx = xy[i + 1].Item1 - ax, dy = xy[i + 1].Item2 - ay;
                    var segment = Math.Sqrt(dx * dx + dy * dy);
                    // Projects the point, which is the origin, onto the segment and clamps to its
                    // ends; a zero-length segment uses its start.
                    var t = segment == 0 ? 0 : Math.Clamp(-(ax * dx + ay * dy) / (segment * segment), 0, 1);
                    double px = ax + t * dx, py = ay + t * dy, distance = Math.Sqrt(px * px + py * py);
                    // Strict, so within one arc the first of equally near segments wins.
                    if (distance < nearest)
                    {
                        (nearest, along, x, y) = (distance, length + t * segment, px, py);
                    }
                    length += segment;
                }
                // Not strict, so an arc at exactly the best distance replaces the earlier one: the
                // last of equally near arcs wins.
                if (nearest <= best)
                {
                    best = nearest;
                    result = new MapMatchingResult
                    {
                        Arc = code,
                        Percent = length == 0 ? 0 : along / length * 100,
                        Latitude = point.Latitude + y / MetresPerDegree,
                        Longitude = point.Longitude + x / (MetresPerDegree * cos)
                    };
                }
            }
            return result;
        }
    }

    public static class DependencyFactoryExtensions
    {
        /// <summary>
        /// The router is one instance, as it keeps its loaded network; the topology agent reads
        /// that network from the database.
        /// </summary>
        public static IDependencyFactory UseMapMatching(this IDependencyFactory dependencyFactory)
        {
            dependencyFactory.RegisterTypeAsSingleton<IMapMatchingRouter, MapMatchingRouter>(null);
            dependencyFactory.RegisterType<ITopologyAgent, TopologyAgent>();
            return dependencyFactory;
        }
    }
}
