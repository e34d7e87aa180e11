/*
 * Carries server request reports back onto event agent arguments, formats those reports for logs,
 * picks map-matching results to set an event's location, and checks that an event has its required
 * fields. SetLocation chains GetBestResults and ToLocation.
 */
using OmniaServer.DataLayer.Events;
using OmniaServer.DataLayer.V5.Events;
using Braroro.Italia.TC.Libs.GeoJson;
using Braroro.Elvovia.TC.Libs.Abstractions.Extensions;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Braroro.Elvovia.TC.Libs.DataModels.Topology;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braroro.Elvovia.TC.Omnia.EventsSynchronization
{
    static class DataModelExtensions
    {
        /// <summary>
        /// Pairs events and reports by position, so the i-th report goes to the i-th event; a count
        /// mismatch throws before any event is changed.
        /// </summary>
        public static void SetReports(this IEnumerable<EventAgentArgs> events, IEnumerable<OmniaServer.DataLayer.V4.Events.EvtRequestReport> reports)
        {
            if (events.Count() != reports.Count())
            {
                throw new ArgumentException(string.Format("Invalid number or reports, expected {0} but was {1}", events.Count(), reports.Count()));
            }
            foreach (var pair in events.Zip(reports, (e, r) => new { Event = e, Report = r }))
            {
                pair.Event.SetReport(pair.Report);
            }
        }

        public static void SetReport(this EventAgentArgs args, OmniaServer.DataLayer.V4.Events.EvtRequestReport report)
        {
            args.NewEvent.EventCode = report.EvtCode;
            args.HttpStatus = report.HttpStatus;
            args.Errors = report.Errors;
        }

        public static string ToStringLog(this IEnumerable<OmniaServer.DataLayer.V4.Events.EvtRequestReport> reports)
        {
            // Each report becomes one tab-indented line.
            return reports.Select(r => "\t" + ToStringLog(r)).ToString("\n");
        }

        public static string ToStringLog(this OmniaServer.DataLayer.V4.Events.EvtRequestReport report)
        {
            // Status and code run together with no separator; the title stands in for a null code,
            // and the error part is empty when there are no errors.
            return $"{report.HttpStatus}{report.EvtCode ?? report.EvtTitle}: {(report.Errors.Any() ? report.Errors.ToString(" | ") : null)}";
        }

        public static MapMatchingResult[] GetBestResults(this IEnumerable<MapMatchingResult> results, int limit)
        {
            // Null input gives null, not an empty array.
            if(results == null)
            {
                return null;
            }

            // Drops arc 0, keeps the limit arcs with most results, and from each takes the result
            // whose Percent is nearest 50. Example: arcs 5,5,5,7,7,9 with limit 2 keep 5 and 7;
            // arc 5 percents 10, 45, 80 are 40, 5, 30 away, so 45 wins.
            return results.Where(x => x.Arc != 0)
            .GroupBy(x => x.Arc)
            .OrderByDescending(x => x.Count())
            .Take(limit)
            .Select(a => a.OrderBy(c => Math.Abs(50 - c.Percent)).FirstOrDefault())
            .ToArray();
        }

        public static MapMatchingResult[] SetLocation(this OmniaServer.DataLayer.V5.Events.Event @event, IEnumerable<MapMatchingResult> results, int limit, IEnumerable<Point> locationPoints)
        {
            if (limit <= 0)
            {
                throw new ArgumentException("limit must be greather than zero", nameof(limit));
            }

            var result = results.GetBestResults(limit);

            // A null or empty match set falls back to the caller's points, with no arcs.
            if (result != null && result.Any())
            {
                var points = result?.Select(a => new Point(a.Longitude, a.Latitude)).ToList();

                @event.Location = ToLocation(points, result?.Select(a => a.Arc).ToList());
            }
            else
            {
                @event.Location = ToLocation(locationPoints.ToList(), null);
            }

            return result;
        }

        private static Location ToLocation(List<Point> points, List<uint> arcs)
        {
            // Without arcs the result is a point location, or null when there are no points
            // either; with arcs every arc id is listed, but the geometry is only the first point.
            if(arcs.IsNullOrEmpty())
            {
                if(points.IsNullOrEmpty())
                {
                    return null;
                }

                return new Location()
                {
                    Type = LocationType.POINT.ToString(),
                    Geometry = new GeoPoint(points.First().ToList())
                };
            }

            return new Location()
            {
                Type = LocationType.ARC.ToString(),
                Arcs = arcs.Select(a => new ArcProperty(a.ToString())).ToList(),
                Geometry = new GeoPoint(points.First().ToList())
            };
        }

        public static bool IsValid(this OmniaServer.DataLayer.V5.Events.Event @event)
        {
            // StartTime is checked for null before its Value is read; category type and subtype
            // ids must be non-zero.
            if (!string.IsNullOrWhiteSpace(@event.Uuid) &&
                !string.IsNullOrWhiteSpace(@event.Description) &&
                @event.StartTime != null)
            {
                if (@event.StartTime.Value.HasValue &&
                    !string.IsNullOrWhiteSpace(@event.Source.Processor) &&
                    @event.Category.Type.Id != default(int) &&
                    @event.Category.Subtype.Id != default(int) &&
                    !string.IsNullOrWhiteSpace(@event.Classification.Id) &&
                    @event.Location != null)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
