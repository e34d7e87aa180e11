/*
 * Tests the events synchronization agent against the stub's "events" endpoint, and tests the
 * server-event merge filter on its own. EventsFactory wires the synchronization module. Process is
 * fed repeated snapshots of one feed, and the operations it returns show what changed since the
 * previous call. The stub's stored events show what the server ended up holding. NewEvent builds a
 * complete point event that each test varies. The merge test calls the filter directly and needs
 * neither stub nor database.
 */
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis.Framework;
using Braroro.Elvovia.TC.Omnia.EventsSynchronization;
using Braroro.Elvovia.TC.Omnia.OmniaServerGateway.Events;
using Braroro.Italia.TC.Libs.GeoJson;
using OmniaServer.DataLayer.V3.Events;
using OmniaServer.DataLayer.V5.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    sealed class EventsFactory : DependencyFactoryBase<EventsFactory>
    {
        protected override void OnInitialize()
        {
            this.UseOmniaEventsSynchronization();
        }
    }

    [Collection("stub")]
    public class EventsTests
    {
        private readonly StubFixture stub;

        public EventsTests(StubFixture stub)
        {
            this.stub = stub;
        }

        /// <summary>
        /// The Geometry list holds longitude first, then latitude. Every field is filled so that
        /// the event is valid; clearing a required field such as Description makes AddOrUpdate drop
        /// it.
        /// </summary>
        internal static Event NewEvent(string uuid, double longitude, double latitude, string priority) => new Event
        {
            Uuid = uuid,
            Description = "Road works",
            StartTime = new StartTime(new DateTime(2026, 12, 14, 6, 0, 0, DateTimeKind.Utc)),
            Status = new Status { Id = "A" },
            Category = new Category { Type = new OmniaServer.DataLayer.V3.Events.Type { Id = 3 }, Subtype = new Subtype { Id = 7 } },
            Classification = new Classification { Id = priority },
            Source = new Source { Processor = "Tests", Delegate = "Unassigned" },
            Location = new Location { Type = "POINT", Geometry = new GeoPoint(new List<double> { longitude, latitude }) }
        };

        [Fact]
        public void ProcessAddsThenUpdatesThenTerminates()
        {
            // Seeds arc 9101 near latitude 10, longitude 20, so the "near" event at longitude
            // 20.0045, latitude 10.0016 can be matched to it. The "far" event at (50, 50) lies
            // nowhere near it.
            MapMatchingTests.InsertNetwork(EventsFactory.Instance.Resolve<IDatabaseUseConfig>().ConnectionString);
            var agent = EventsFactory.Instance.Resolve<ISynchronizerAgent>();
            string near = Guid.NewGuid().ToString(), far = Guid.NewGuid().ToString();
            // Each call builds the same two uuids afresh. Only the far event varies: its priority
            // is the argument and its Delegate is null.
            Event[] Feed(string farPriority)
            {
                var feed = new[] { NewEvent(near, 20.0045, 10.0016, "High"), NewEvent(far, 50, 50, farPriority) };
                feed[1].Source.Delegate = null;
                return feed;
            }
            // Keeps only this test's two events, since the agent and stub are shared with other
            // tests. Results become sorted "Operation:near/far" labels, so the order the agent
            // returns them in does not matter.
            string Done(EventAgentArgs[] results) => string.Join(",", results.Where(r => r.NewEvent.Uuid == near || r.NewEvent.Uuid == far)
                .Select(r => $"{r.Operation}:{(r.NewEvent.Uuid == near ? "near" : "far")}").OrderBy(x => x));

            // Trace: the first pass adds both events. An identical second pass changes nothing.
            // Raising far to High updates only far. Leaving far out of the feed removes it. Near
            // is never updated because it never changes.
            Assert.Equal("Add:far,Add:near", Done(agent.Process(Feed("Low"))));
            Assert.Equal("", Done(agent.Process(Feed("Low"))));
            Assert.Equal("Update:far", Done(agent.Process(Feed("High"))));
            Assert.Equal("Remove:far", Done(agent.Process(Feed("High").Take(1).ToArray())));

            // Afterwards the server holds near as an ARC location on arc 9101, still active, and
            // far with High priority but inactive after its removal.
            var held = stub.Get("events").Where(e => (string)e["Uuid"] == near || (string)e["Uuid"] == far).ToDictionary(e => (string)e["Uuid"]);
            Assert.Equal(2, held.Count);
            Assert.Equal("ARC", (string)held[near]["Location"]["Type"]);
            Assert.Equal("9101", (string)held[near]["Location"]["Arcs"][0]["Id"]);
            Assert.True((bool)held[near]["IsActive"]);
            Assert.Equal("High", (string)held[far]["Classification"]["Id"]);
            Assert.False((bool)held[far]["IsActive"]);
        }

        [Fact]
        public void AddOrUpdateSendsOnlyValidEventsOnceAndTerminateCloses()
        {
            var agent = EventsFactory.Instance.Resolve<ISynchronizerAgent>();
            var uuid = Guid.NewGuid().ToString();
            var invalid = NewEvent(Guid.NewGuid().ToString(), 50, 50, "Low");
            invalid.Description = null;

            // Two events share a uuid and the middle one lacks a Description. Only one is sent,
            // with the first duplicate's Low priority, and the invalid event is left out.
            var sent = agent.AddOrUpdate(new[] { NewEvent(uuid, 50, 50, "Low"), invalid, NewEvent(uuid, 50, 50, "High") });
            agent.Terminate(new[] { NewEvent(uuid, 50, 50, "Low") });

            Assert.Equal((uuid, "Low", false), (sent.Single().NewEvent.Uuid, sent[0].NewEvent.Classification.Id, sent[0].HasErrors));
            // Terminate closes the event on the server, found by the EventCode the sent result
            // carries.
            Assert.False((bool)stub.Get("events").Single(e => (string)e["EventCode"] == sent[0].NewEvent.EventCode)["IsActive"]);
        }

        [Fact]
        public void MergeFilterCopiesUserFieldsAndMissingParameters()
        {
            var filter = new MergeServerEventsInfoFilter(new JsonSerializer());
            var feed = NewEvent("merge", 1, 1, "Low");
            feed.Parameters.Add(new Parameter("Origin", "feed"));
            var server = NewEvent("merge", 1, 1, "Low");
            server.Description = "Edited by an operator";
            server.AssigneeUserName = "operator";
            server.Parameters.AddRange(new[] { new Parameter("Origin", "server"), new Parameter("Note", "kept") });

            // The server list also holds an event with a null uuid. The result is still one merged
            // event for the single feed event.
            var merged = filter.Filter(new[] { feed }, new[] { server, NewEvent(null, 0, 0, "Low") }).Single();

            Assert.Equal(("Edited by an operator", "operator"), (merged.Description, merged.AssigneeUserName));
            // The feed's own "Origin" value wins over the server's. The server's "Note", missing
            // from the feed, is appended after the feed's parameters.
            Assert.Equal(new[] { "Origin:feed", "Note:kept" }, merged.Parameters.Select(p => $"{p.Key}:{p.Value}"));
        }
    }
}
