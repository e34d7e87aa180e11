/*
 * Tests the map-matching router on a small in-memory network and on one loaded from the database.
 * LoadedRouter builds three nodes and two arcs and hands them to Load before any Resolve call.
 * InsertNetwork seeds arc 9101 and its nodes; the events and TomTom tests also call it. The last
 * test checks that the topology agent and the status map read those rows back.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.DataLayer.Topology;
using Braroro.Elvovia.TC.Libs.DataModels.Topology;
using Braroro.Elvovia.TC.Libs.MapMatching;
using Braroro.Elvovia.TC.Libs.MapMatching.TomTom;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis.Framework;
using Braroro.Elvovia.TC.Libs.StatusMap;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    sealed class MapMatchingFactory : DependencyFactoryBase<MapMatchingFactory>
    {
        protected override void OnInitialize()
        {
            this.UseMapMatching();
        }
    }

    public class MapMatchingTests
    {
        /// <summary>
        /// Arc 1 runs east along the equator from 0 to 0.01; arc 2 runs north from its end, with
        /// a bend at (0.005, 0.011).
        /// </summary>
        internal static IMapMatchingRouter LoadedRouter()
        {
            var router = MapMatchingFactory.Instance.Resolve<IMapMatchingRouter>();
            // Coordinates left unset are zero, so node 1 is the origin, node 2 is at longitude
            // 0.01 and node 3 is at latitude 0.01, longitude 0.01.
            var nodes = new[] { new Node { Id = 1 }, new Node { Id = 2, Longitude = 0.01 }, new Node { Id = 3, Latitude = 0.01, Longitude = 0.01 } };
            var arcs = new[]
            {
                new TopographyArc { Code = 1, StartNode = 1, EndNode = 2 },
                new TopographyArc { Code = 2, StartNode = 2, EndNode = 3, Points = new List<GeographyPoint> { new GeographyPoint(0.011, 0.005) } }
            };
            router.Load(30, nodes, arcs);
            return router;
        }

        [Fact]
        public void ResolveProjectsNearPointsOnTheirArcAndLeavesFarOnesUnmatched()
        {
            // Trace: the point at longitude 0.0025, latitude 0.0001 projects onto arc 1 at
            // latitude 0, a quarter of the way along 0 to 0.01, which gives 25 percent. The point
            // at (0.005, 0.005) is near neither arc and comes back with Arc 0.
            var results = LoadedRouter().Resolve(new IGeographyPoint[] { new GeographyPoint(0.0025, 0.0001), new GeographyPoint(0.005, 0.005) });

            Assert.Equal(1u, results[0].Arc);
            Assert.Equal(25, results[0].Percent, 3);
            Assert.Equal(0, results[0].Latitude, 9);
            Assert.Equal(0.0025, results[0].Longitude, 9);
            Assert.Equal(0u, results[1].Arc);
        }

        [Fact]
        public void ResolveTomTomGivesOneResultPerSegmentInOrder()
        {
            // The "north" point at longitude 0.0104, latitude 0.008 lies by arc 2. Both "east"
            // points lie on or by arc 1. Each shape point gets its own entry in the result's
            // Shape.
            var json = @"{ ""detailedSegments"": [
                { ""openLrId"": ""north"", ""shape"": [ { ""latitude"": 0.008, ""longitude"": 0.0104 } ] },
                { ""openLrId"": ""east"", ""shape"": [ { ""latitude"": 0.0001, ""longitude"": 0.002 }, { ""latitude"": 0, ""longitude"": 0.004 } ] } ] }";

            var results = LoadedRouter().ResolveTomTom(json);

            Assert.Equal(new[] { "north", "east" }, results.Select(r => r.OpenLrId));
            Assert.Equal(new[] { 2u }, results[0].Shape.Select(s => s.Arc));
            Assert.Equal(new[] { 1u, 1u }, results[1].Shape.Select(s => s.Arc));
        }

        /// <summary>
        /// Arc 9101 runs east from (lat 10, lon 20) through two inner points to (10, 20.01).
        /// </summary>
        internal static void InsertNetwork(string connection)
        {
            // Node rows hold id, latitude and longitude. ON CONFLICT DO NOTHING lets every test
            // that calls this share the rows.
            Database.Execute(connection, "INSERT INTO node VALUES (9001, 10, 20), (9002, 10, 20.01) ON CONFLICT DO NOTHING");
            // The last arc column is the length that the topology agent reads back as 1096.
            Database.Execute(connection, "INSERT INTO arc VALUES (9101, 9001, 9002, 1096) ON CONFLICT DO NOTHING");
            // The geometry rows are inserted in reverse. The test expects longitudes 20.003 then
            // 20.006, so points are read in order of the second column.
            Database.Execute(connection, "INSERT INTO arc_geometry VALUES (9101, 2, 10.002, 20.006), (9101, 1, 10.001, 20.003) ON CONFLICT DO NOTHING");
        }

        [Fact]
        public void NetworkLoadsFromTheDatabase()
        {
            InsertNetwork(MapMatchingFactory.Instance.Resolve<IDatabaseUseConfig>().ConnectionString);

            var arc = MapMatchingFactory.Instance.Resolve<ITopologyAgent>().SelectArcs().Single(a => a.Code == 9101);
            var statusMap = MapMatchingFactory.Instance.Resolve<IStatusMap>();

            Assert.Equal((9001u, 9002u, 1096f), (arc.StartNode, arc.EndNode, arc.Length));
            Assert.Equal(new[] { 20.003, 20.006 }, arc.Points.Select(p => p.Longitude));
            Assert.Equal(10, statusMap.Node.Get(9001).Latitude);
            Assert.Equal(2, statusMap.ArcGeometry.GetAll().Count(g => g.ArcCode == 9101));
        }
    }
}
