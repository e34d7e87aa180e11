/*
 * Runs a single Tick of the Waze CoreService against the stub feeds. The events held with
 * Processor "Waze" must then be exactly alert "waze-major" with type 1.2.High and jam "880001"
 * with type 4.4.High, so any other feed item must be filtered out.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using WazeFactory = Braroro.Elvovia.TC.Omnia.WazeAdapter.DependencyFactory;
using WazeService = Braroro.Elvovia.TC.Omnia.WazeAdapter.CoreService;

namespace Tests
{
    [Collection("stub")]
    public class WazeAdapterTests
    {
        private readonly StubFixture stub;

        public WazeAdapterTests(StubFixture stub)
        {
            this.stub = stub;
        }

        [Fact]
        public void TickSendsTheValidAlertsAndJamsAsTypedEvents()
        {
            WazeFactory.Instance.Resolve<IEnumerable<IService>>().OfType<WazeService>().Single().Tick();

            var held = stub.Get("events").Where(e => (string)e["Source"]["Processor"] == "Waze")
                .ToDictionary(e => (string)e["Uuid"], e => $"{e["Category"]["Type"]["Id"]}.{e["Category"]["Subtype"]["Id"]}.{e["Classification"]["Id"]}");
            Assert.Equal(new Dictionary<string, string> { ["waze-major"] = "1.2.High", ["880001"] = "4.4.High" }, held);
        }
    }
}
