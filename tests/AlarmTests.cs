/*
 * Tests how the REST data layer sends alarms, using the shared stub web app. AlarmFactory
 * registers the REST client configuration and the REST data layer. The first test seeds an asset
 * row, resolves the single alarm provider and inserts the same alarm for an unknown device and a
 * known one. It then reads what the stub received from its "alarms" endpoint. The second test uses
 * a bare Unity factory whose database-use list names only "SQL", and checks that UseDataLayerRest
 * then registers nothing.
 */
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.DataLayer.Alarms;
using Braroro.Elvovia.TC.Libs.DataLayer.Rest;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis.Framework;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    sealed class AlarmFactory : DependencyFactoryBase<AlarmFactory>
    {
        protected override void OnInitialize()
        {
            this.RegisterConfig<RestClientConfiguration, RestClientConfiguration>();
            this.UseDataLayerRest();
        }
    }

    [Collection("stub")]
    public class AlarmTests
    {
        private readonly StubFixture stub;

        public AlarmTests(StubFixture stub)
        {
            this.stub = stub;
        }

        [Fact]
        public void InsertPostsMappedAlarmsAndFailsForUnknownDevice()
        {
            var config = AlarmFactory.Instance.Resolve<IDatabaseUseConfig>();
            // Seeds the known device "TEST-DET-1" as a "Detection" asset. ON CONFLICT DO NOTHING
            // lets repeated runs against the same database reuse the row.
            Database.Execute(config.ConnectionString, "INSERT INTO asset (uid, type) VALUES (@p0, @p1) ON CONFLICT DO NOTHING", "TEST-DET-1", "Detection");
            var alarm = new Alarm
            {
                Uid = Guid.NewGuid().ToString(),
                Code = "LOOP",
                StartTime = new DateTime(2026, 12, 14, 8, 30, 0, DateTimeKind.Local),
                Parameters = new List<Parameter> { new Parameter { Key = "a", Value = "1" }, new Parameter { Key = "b", Value = "2" } }
            };
            // Gives two groups of one alarm each: "TEST-UNKNOWN" has no asset row and "TEST-DET-1"
            // has one.
            var groups = new[] { ("TEST-UNKNOWN", alarm), ("TEST-DET-1", alarm) }.GroupBy(x => x.Item1, x => x.Item2);

            var provider = AlarmFactory.Instance.Resolve<IEnumerable<IAlarmProvider>>().Single();

            // Insert reports false because one device is unknown, yet the known device's alarm is
            // still posted, as the following lines check.
            Assert.False(provider.Insert(groups));
            // The stub keeps posts from every test, so this alarm's post is found by its random
            // GUID.
            var posted = stub.Get("alarms").Single(a => (string)a["body"]["Alarms"][0]["GUID"] == alarm.Uid);
            Assert.Equal("detectors/TEST-DET-1?token=tests", $"{posted["type"]}/{posted["uid"]}?token={posted["token"]}");
            var sent = posted["body"]["Alarms"][0];
            // The local 08:30 start, under the +1 offset of the zone TimeZoneSetup sets, must
            // arrive as 07:30:00.000Z. This shows the time is converted to UTC and keeps
            // milliseconds.
            Assert.Equal(alarm.StartTime.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"), (string)sent["StartTime"]);
            // Each parameter's Key is sent as "Parameter" and its Value as "ProgressId", in input
            // order.
            Assert.Equal(new[] { "a:1", "b:2" }, sent["AlarmParameters"].AsArray().Select(p => $"{p["Parameter"]}:{p["ProgressId"]}"));
        }

        [Fact]
        public void UseListWithoutRestRegistersNothing()
        {
            var factory = new UnityDependencyFactory();
            factory.RegisterInstance<IDatabaseUseConfig>(new DatabaseUseConfig { Use = new[] { "SQL" } });

            factory.UseDataLayerRest();

            // With no REST entry in the use list, the single command resolves to null and the
            // provider collection resolves empty.
            Assert.Null(factory.Resolve<IInsertCommand>());
            Assert.Empty(factory.Resolve<IEnumerable<IAlarmProvider>>());
        }
    }
}
