/*
 * Tests the Qpro adapter, reached through the extern alias qpro. One test runs a single Tick of
 * its CoreService, which posts events to the stub, and checks the events with Processor "Qpro".
 * The other maps the agent's road occupations to events directly, to check shape and UTC times.
 * TimeZoneSetup runs once at module load, so every test sees the Europe/Rome zone.
 */
extern alias qpro;

using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Italia.TC.Libs.GeoJson;
using OmniaServer.DataLayer.V5.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;
using QproAgent = qpro::Braroro.Elvovia.TC.Omnia.QproAdapter.Qpro.IQproAgent;
using QproFactory = qpro::Braroro.Elvovia.TC.Omnia.QproAdapter.DependencyFactory;
using QproService = qpro::Braroro.Elvovia.TC.Omnia.QproAdapter.CoreService;

namespace Tests
{
    [Collection("stub")]
    public class QproAdapterTests
    {
        private readonly StubFixture stub;

        public QproAdapterTests(StubFixture stub)
        {
            this.stub = stub;
        }

        [Fact]
        public void TickSendsOneEventPerValidFeature()
        {
            // The service is picked out from all registered IService instances by its concrete
            // type; exactly one must exist.
            QproFactory.Instance.Resolve<IEnumerable<IService>>().OfType<QproService>().Single().Tick();

            var held = stub.Get("events").Where(e => (string)e["Source"]["Processor"] == "Qpro").ToDictionary(e => (string)e["Uuid"]);
            // Exactly these two uuids must be held: each is the feature kind followed by its id.
            Assert.Equal(new[] { "RoFeature:1", "TdpFeature:1" }, held.Keys.OrderBy(k => k));
            var ro = held["RoFeature:1"];
            Assert.Equal("5.1.High", $"{ro["Category"]["Type"]["Id"]}.{ro["Category"]["Subtype"]["Id"]}.{ro["Classification"]["Id"]}");
            var position = ro["Location"]["Geometry"]["coordinates"].AsArray().Select(c => (double)c).ToArray();
            // Longitude is checked to 6 decimal places and latitude only to 3.
            Assert.Equal(10, position[0], 6);
            Assert.Equal(10, position[1], 3);
            // The WKT is compared as exact text with five decimals, so any change in projection or
            // rounding makes the test fail.
            Assert.Equal("MULTIPOLYGON (((1113194.91000 1118889.97000,1224514.40000 1118889.97000,1113194.91000 1118889.97000)))", (string)ro["WktGeometry"]);
            Assert.Contains(ro["Parameters"].AsArray(), p => (string)p["Key"] == "Uuid" && (string)p["Value"] == "RoFeature:1");
            Assert.Equal("6.1.Low", $"{held["TdpFeature:1"]["Category"]["Type"]["Id"]}.{held["TdpFeature:1"]["Category"]["Subtype"]["Id"]}.{held["TdpFeature:1"]["Classification"]["Id"]}");
        }

        [Fact]
        public void FeatureKeepsItsWholeShapeAndItsUtcTimes()
        {
            var occupations = QproFactory.Instance.Resolve<QproAgent>().GetRoadOccupations();

            var ro = QproFactory.Instance.Resolve<IMapperResolver>().Map<Event[]>(occupations)[0];

            Assert.Equal(3, ((GeoLineString)ro.Location.Geometry).Coordinates.Count);
            // The start must keep DateTimeKind.Utc. Because the zone is not UTC, reading it as
            // local would shift the value by an hour.
            Assert.Equal(new DateTime(2026, 12, 14, 0, 0, 0, DateTimeKind.Utc), ro.StartTime.Value);
        }
    }

    /// <summary>
    /// The tests run in a zone other than UTC, so that a time taken for local shows.
    /// </summary>
    static class TimeZoneSetup
    {
        /// <summary>
        /// ModuleInitializer runs once when the test assembly loads, before any test.
        /// ClearCachedData drops the cached local zone so that the new TZ value is used.
        /// </summary>
        [ModuleInitializer]
        internal static void Run()
        {
            Environment.SetEnvironmentVariable("TZ", "Europe/Rome");
            TimeZoneInfo.ClearCachedData();
        }
    }
}
