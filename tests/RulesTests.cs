/*
 * Unit tests needing neither stub nor database. They cover TypeResolver parsing, Waze alert and
 * jam validity against their configs, and how Event.SetLocation chooses between matched arcs and
 * raw points.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Braroro.Elvovia.TC.Omnia.EventsSynchronization;
using Braroro.Elvovia.TC.Omnia.WazeAdapter;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Config;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.DTO;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.Mapping;
using Braroro.Italia.TC.Libs.GeoJson;
using OmniaServer.DataLayer.V5.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Point = Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.DTO.Point;

namespace Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void TypeResolverParsesTypeSubtypePriorityAndRejectsBadValues()
        {
            // "3.7.High.2" gives type 3, subtype 7, priority High and minimum thumbs-up 2; the
            // missing maximum defaults to 0. Fewer than three parts, or a part that is not a
            // number, throws ArgumentException.
            var type = new TypeResolver("3.7.High.2");

            Assert.Equal((3, 7, "High", 2, 0), (type.Type, type.SubType, type.Priority, type.MinThumbsUp, type.MaxThumbsUp));
            Assert.Throws<ArgumentException>(() => new TypeResolver("3.7"));
            Assert.Throws<ArgumentException>(() => new TypeResolver("3.x.High"));
        }

        [Fact]
        public void WazeAlertsAndJamsNeedConfiguredTypesRoadsAndStreets()
        {
            // Accepts only road type 1 and the "JAM.NO_SUBTYPE" type, needing reliability 5 or
            // more. Streets are filtered so that only "Main" passes.
            var config = new AlertConfig
            {
                RoadTypes = new[] { 1 },
                Types = new Dictionary<string, string> { ["JAM.NO_SUBTYPE"] = "1.1.Low" },
                MinReliability = new Dictionary<string, int> { ["JAM.NO_SUBTYPE"] = 5 },
                MinConfidence = new Dictionary<string, int>(),
                FilterStreets = true,
                IncludedStreets = new[] { "Main" }
            };
            // The alert has Type "JAM" and no subtype, so it is checked under the "JAM.NO_SUBTYPE"
            // entries.
            Alert Alert(int roadType, string street, int reliability) => new Alert
            {
                Uuid = "a", PubMillis = 1, Type = "JAM", RoadType = roadType, Street = street, Reliability = reliability, Location = new Point()
            };

            Assert.True(Alert(1, "Main", 5).IsValid(config));
            // Each failing case changes one field from the valid one: road type 2, street "Side",
            // or reliability 4, which is below the minimum of 5.
            Assert.False(Alert(2, "Main", 5).IsValid(config));
            Assert.False(Alert(1, "Side", 5).IsValid(config));
            Assert.False(Alert(1, "Main", 4).IsValid(config));
            var jam = new Jam { Uuid = 1, PubMillis = 1, Type = "NONE", RoadType = 1, Level = 2, Line = new List<Point> { new Point() } };
            // Levels maps only level 3, so a jam at level 2 is rejected.
            Assert.False(jam.IsValid(new JamConfig { RoadTypes = new[] { 1 }, Levels = new Dictionary<int, string> { [3] = "1.1.Low" } }));
        }

        [Fact]
        public void SetLocationKeepsTheMostHitArcsAndFallsBackToThePoints()
        {
            // Arc 7 is hit twice, arc 8 once, and Arc 0 marks the one unmatched result.
            var results = new[]
            {
                new MapMatchingResult { Arc = 7, Percent = 10, Longitude = 1 },
                new MapMatchingResult { Arc = 7, Percent = 48, Longitude = 2 },
                new MapMatchingResult { Arc = 8, Percent = 50, Longitude = 3 },
                new MapMatchingResult { Arc = 0, Percent = 50, Longitude = 4 }
            };
            var matched = new Event();
            var unmatched = new Event();

            // With a count of 1, only the most-hit arc 7 is kept. One result comes back, the one
            // at longitude 2, and the location becomes an ARC with the single id "7".
            Assert.Equal(new[] { 2.0 }, matched.SetLocation(results, 1, new[] { new Braroro.Italia.TC.Libs.GeoJson.Point(9, 9) }).Select(r => r.Longitude));
            Assert.Equal(("ARC", "7"), (matched.Location.Type, matched.Location.Arcs.Single().Id));
            // The only result is unmatched, so no arc is kept and the location falls back to the
            // given point (9, 8).
            unmatched.SetLocation(results.Skip(3), 1, new[] { new Braroro.Italia.TC.Libs.GeoJson.Point(9, 8) });
            Assert.Equal(new[] { 9.0, 8.0 }, ((GeoPoint)unmatched.Location.Geometry).Coordinates);
            // A count of 0 throws ArgumentException.
            Assert.Throws<ArgumentException>(() => matched.SetLocation(results, 0, null));
        }
    }
}
