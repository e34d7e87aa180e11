/*
 * Seeds arc 9101 and clears its measurements. It then processes one route whose segment "along"
 * lies on that arc and whose segment "no shape" has no points, and expects exactly one stored
 * measurement.
 */
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.MapMatching.TomTom;
using Braroro.Elvovia.TC.Omnia.TomTomAdapter.Data;
using Xunit;
using TomTomFactory = Braroro.Elvovia.TC.Omnia.TomTomAdapter.DependencyFactory;

namespace Tests
{
    public class TomTomAdapterTests
    {
        [Fact]
        public void ProcessStoresOneMeasurementPerMatchedArc()
        {
            var connection = TomTomFactory.Instance.Resolve<IDatabaseUseConfig>().ConnectionString;
            MapMatchingTests.InsertNetwork(connection);
            Database.Execute(connection, "DELETE FROM measurement WHERE id_arc = 9101");
            var route = TomTomRoot.Deserialize(@"{ ""detailedSegments"": [
                { ""openLrId"": ""along"", ""currentSpeed"": 36, ""shape"": [ { ""latitude"": 10.0005, ""longitude"": 20.0015 }, { ""latitude"": 10.0015, ""longitude"": 20.0045 } ] },
                { ""openLrId"": ""no shape"", ""currentSpeed"": 10 } ] }");

            TomTomFactory.Instance.Resolve<IMeasurementManager>().Process(new[] { route });

            var stored = Database.Query(connection, "SELECT travel_time, speed FROM measurement WHERE id_arc = 9101", r => (r.GetFloat(0), r.GetFloat(1)));
            // Travel time is length over speed: 1096 / 36 * 3.6 = 109.6, stored with speed 36. The
            // segment without a shape stores nothing.
            Assert.Equal(new[] { (1096f / 36 * 3.6f, 36f) }, stored);
        }
    }
}
