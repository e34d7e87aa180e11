/*
 * Synchronizes a feed of events with the events held by a REST event service. Each entry point
 * first runs the feed through GetNewEvents, which keeps valid events, drops repeated Uuids, saves
 * them to a file and, if enabled, map-matches them onto arcs from the shared status map; the
 * result then passes through every injected filter in turn. AddOrUpdate sends every survivor as an
 * add, and Terminate closes all input events. Process also fetches the server events at the same
 * time, compares the two sets by change hash, closes removed events before sending adds and
 * updates, and saves the outcome.
 */
using Braroro.Italia.TC.Libs.GeoJson;
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Braroro.Elvovia.TC.Libs.DataModels.Topology;
using Braroro.Elvovia.TC.Libs.StatusMap;
using Braroro.Elvovia.TC.Omnia.EventsSynchronization;
using Braroro.Elvovia.TC.Omnia.OmniaServerGateway.EventsSynchronizer.Config;
using OmniaServer.DataLayer.V3.Events;
using OmniaServer.DataLayer.V4.Events;
using OmniaServer.DataLayer.V5.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.Abstractions.Extensions;

namespace Braroro.Elvovia.TC.Omnia.OmniaServerGateway.Events
{
    /// <see cref="SynchronizerAgent"/>
    class SynchronizerAgent : ISynchronizerAgent
    {
        readonly IEventRestClient restClient;
        readonly IJsonSerializer serializer;
        /// <summary>
        /// Loaded lazily on the first map-matching run from the status map's nodes, arcs and arc
        /// geometries, then reused by later runs of this instance.
        /// </summary>
        readonly Libs.Abstractions.SpatialReference.IMapMatchingRouter mapMatching;
        /// <summary>
        /// Applied in enumeration order, each filter receiving the previous filter's output, so
        /// reordering registrations can change the result.
        /// </summary>
        readonly IEnumerable<IValidEventsFilter> validEventsFilters;
        readonly Libs.StatusMap.IStatusMap statusMap;
        readonly IMapperResolver mapperResolver;
        readonly ISynchronizationConfig config;
        readonly IManagedParametersKeyProvider parametersKeyProvider;

        /// <param name="statusMap">
        /// Inject the <see cref="IStatusMap">StatusMap</see> to ensure the StatusMap is shared.
        /// </param>
        /// <exception cref="ArgumentNullException"></exception>
        public SynchronizerAgent(
            IEventRestClient restClient,
            IJsonSerializer serializer,
            Libs.Abstractions.SpatialReference.IMapMatchingRouter mapMatching,
            IEnumerable<IValidEventsFilter> validEventsFilters,
            Libs.StatusMap.IStatusMap statusMap,
            IMapperResolver mapperResolver,
            ISynchronizationConfig config,
            IManagedParametersKeyProvider parametersKeyProvider)
        {
            // Every dependency is required; a null one throws ArgumentNullException naming that
            // parameter, so a bad registration fails at construction.
            this.restClient = restClient ?? throw new ArgumentNullException(nameof(restClient));
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            this.mapMatching = mapMatching ?? throw new ArgumentNullException(nameof(mapMatching));
            this.validEventsFilters = validEventsFilters ?? throw new ArgumentNullException(nameof(validEventsFilters));
            this.statusMap = statusMap ?? throw new ArgumentNullException(nameof(statusMap));
            this.mapperResolver = mapperResolver ?? throw new ArgumentNullException(nameof(mapperResolver));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.parametersKeyProvider = parametersKeyProvider ?? throw new ArgumentNullException(nameof(parametersKeyProvider));
        }

        /// <inheritdoc/>
        public EventAgentArgs[] AddOrUpdate(OmniaServer.DataLayer.V5.Events.Event[] events)
        {
            Logger.Info($"AddOrUpdate processing {events.Length} events");
            #region Update or Add
            // Blocks on the task started by GetNewEvents, which also writes the new-events file
            // and may run map matching on the same event instances passed in.
            var newEvents = GetNewEvents(events).Result;
            // Filters here see an empty server list, so any rule that depends on existing server
            // events finds nothing to compare against.
            var serverEvents = new OmniaServer.DataLayer.V5.Events.Event[] { };
            foreach (var filter in validEventsFilters)
            {
                newEvents = filter.Filter(newEvents, serverEvents);
            }
            // No comparison is made, so every event that survives the filters is labelled Add,
            // including ones the server may already hold.
            var toUpdate = newEvents.Select(x => new EventAgentArgs(x, OperationType.Add)).ToArray();
            var addOrUpdated = SendUpdates(toUpdate).Result;
            #endregion
            #region File save
            // The add count is the number of events sent; updates and removals are logged as zero
            // because this path never classifies them.
            Logger.Info((add: toUpdate.Length, update: 0, remove: 0, none: 0).ToStringLog());

            #endregion
            return addOrUpdated;
        }
        /// <inheritdoc/>
        public EventAgentArgs[] Terminate(OmniaServer.DataLayer.V5.Events.Event[] events)
        {
            Logger.Info($"Terminate processing {events.Length} events");
            #region Terminates
            var newEvents = GetNewEvents(events).Result;
            var serverEvents = new OmniaServer.DataLayer.V5.Events.Event[] { };
            foreach (var filter in this.validEventsFilters)
            {
                newEvents = filter.Filter(newEvents, serverEvents);
            }
            // Return all events as terminated, even if it was not terminated by REST service.
            var eventsToTerminated = events.Select(x => new EventAgentArgs(x, OperationType.Remove)).ToArray();
            // The closed set is built from the original input array, so its length equals the
            // number of events passed in, whatever validation removed.
            var terminated = SendTerminate(eventsToTerminated).Result;
            #endregion
            #region File save
            Logger.Info((add: 0, update: 0, remove: eventsToTerminated.Length, none: 0).ToStringLog());
            #endregion
            return terminated;
        }

        /// <inheritdoc/>
        public EventAgentArgs[] Process(OmniaServer.DataLayer.V5.Events.Event[] events)
        {
            // Both tasks start before either Result is read, so feed validation and map matching
            // overlap the REST fetch of server events.
            var newEventsTask = GetNewEvents(events);
            var serverEventsTask = GetServerEvents();
            var newEvents = newEventsTask.Result;
            var serverEvents = serverEventsTask.Result;

            foreach (var filter in this.validEventsFilters)
            {
                // Unlike the other entry points, filters here get the real server events as their
                // second argument.
                newEvents = filter.Filter(newEvents, serverEvents);
            }

            Logger.Info($"{newEvents.Count():N0} events from feed after filtering");
            #region Compare
            var compareResult = Compare(newEvents, serverEvents);
            #endregion

            #region Update or Add
            var toSend = compareResult.toSend;
            var toRemove = compareResult.toRemove;
            // Terminations go out before adds and updates, and the method waits for each call
            // before making the next.
            var terminated = SendTerminate(toRemove).Result;
            var addOrUpdated = SendUpdates(toSend).Result;
            var outs = terminated.Union(addOrUpdated).ToArray();
            #endregion
            #region File save
            // A failed save only logs a warning; the synchronized results are still returned.
            if (!this.serializer.TrySerializeFile(this.config.ResultEventsPath, outs, out Exception exception))
            {
                Logger.Warn(exception.Message);
            }
            Logger.Info("Events syncronized");
            #endregion
            return outs.ToArray();
        }

        /// <inheritdoc/>
        public async Task<OmniaServer.DataLayer.V5.Events.Event[]> GetServerEvents()
        {
            // The raw REST response is saved to ServerEventsRestPath before mapping, and the
            // mapped array to ServerEventsPath, leaving both snapshots of one fetch on disk.
            var result = await this.restClient.GetAllAsync();
            #region File save
            if (!this.serializer.TrySerializeFile(this.config.ServerEventsRestPath, result, out Exception exception))
            {
                Logger.Warn(exception.Message);
            }
            var mapped = this.mapperResolver.Map<OmniaServer.DataLayer.V5.Events.Event[]>(result);
            if (!this.serializer.TrySerializeFile(this.config.ServerEventsPath, mapped, out exception))
            {
                Logger.Warn(exception.Message);
            }
            #endregion
            return mapped;
        }

        async Task<OmniaServer.DataLayer.V5.Events.Event[]> GetNewEvents(OmniaServer.DataLayer.V5.Events.Event[] events)
        {
            // StartNew moves this synchronous work onto a pool thread so that Process can run it
            // alongside GetServerEvents.
            return await Task.Factory.StartNew(() =>
            {
                var validEvents = GetValidEvents(events);
                // A null or empty valid set comes back as is, with no file written and no map
                // matching.
                if (validEvents == null || !validEvents.Any())
                {
                    return validEvents;
                }

                #region File save
                // Valid feed events have their own file, apart from the server events that
                // GetServerEvents writes at the same time.
                if (!this.serializer.TrySerializeFile(this.config.NewEventsPath, validEvents, out Exception exception))
                {
                    Logger.Warn(exception.Message);
                }
                #endregion
                // With EnableMapMapping off, events keep whatever location they arrived with.
                if (this.config.EnableMapMapping)
                {
                    return MatchArcsAndSetLocation(validEvents);
                }
                return validEvents;
            });
        }

        OmniaServer.DataLayer.V5.Events.Event[] MatchArcsAndSetLocation(OmniaServer.DataLayer.V5.Events.Event[] events)
        {
            // The router is built from the status map contents as they are at this first call,
            // using MaxArcDistance as its distance setting.
            if (!this.mapMatching.IsInitialized)
            {
                this.mapMatching.Load(
                    this.config.MaxArcDistance,
                    this.statusMap.Node.GetAll(),
                    ArcNetwork
                        .ToTopographyArcs(this
                        .statusMap.Arc.GetAll(), this.statusMap.ArcGeometry.GetAll()));
            }
            Logger.Info($"Resolving for {events.Count():N0} events. {nameof(config.MatchArcsLimit)}:{config.MatchArcsLimit}");

            // Each event is resolved on its own worker, at most MaxDegreeOfParallelism at once;
            // the only thing every worker shares is the router.
            Parallel.ForEach(events, new ParallelOptions { MaxDegreeOfParallelism = config.MaxDegreeOfParallelism }, (e) =>
            {
                var geographyPoints = new List<GeographyPoint>();
                // A point contributes its first two coordinates and a line string contributes each
                // vertex; any other geometry leaves the list empty before it is resolved.
                if (e.Location.Geometry is GeoPoint)
                {
                    List<double> coordinates = (e.Location.Geometry as GeoPoint).Coordinates;
                    geographyPoints.Add(new GeographyPoint(coordinates[0], coordinates[1]));
                }
                else if (e.Location.Geometry is GeoLineString)
                {
                    geographyPoints.AddRange(
                        (e.Location.Geometry as GeoLineString)
                        .Coordinates.Select(c => new GeographyPoint(c[0], c[1]))
                        );
                }
                // Matches whose Arc equals the default value are dropped before logging and
                // location setting.
                var matchArcs = this.mapMatching.Resolve(geographyPoints).Where(a => a.Arc != default);
                foreach (var arc in matchArcs)
                {
                    Logger.Trace("Event " + e.Uuid + " Match:" + arc.ToStringLog());
                }
                // Receives the filtered matches, MatchArcsLimit and the input points wrapped as
                // Point; the returned arcs are used here only for logging.
                var arcs = e.SetLocation(
                    matchArcs, 
                    config.MatchArcsLimit, 
                    geographyPoints.Select(lp => new Point(lp))
                    );
                Logger.Debug("Event " + e.Uuid + " Arcs:" + ((arcs?.Select(a => $"{a.Arc}")).ToString(", ") ?? "No arcs found"));
            });

            // Returns the same array it received, with each event handled in place by the loop
            // above.
            return events;
        }

        (EventAgentArgs[] toSend, EventAgentArgs[] toRemove) Compare(OmniaServer.DataLayer.V5.Events.Event[] newEvents, OmniaServer.DataLayer.V5.Events.Event[] serverEvents)
        {
            // Try to fix eventcodes because of Omnia Server bug (it changes from moment to moment :-D).
            var codes = serverEvents.Where(a => !string.IsNullOrWhiteSpace(a.Uuid)).GroupBy(a => a.Uuid).ToDictionary(a => a.Key, a => a.OrderBy(e => e.StartTime).Last().EventCode);
            // Each feed event takes the EventCode of the server event with the same Uuid and the
            // latest StartTime, e.g. server entries U at 10:00 with code A and U at 10:05 with
            // code B give code B.
            newEvents.ForEachItem(e => e.EventCode = codes.GetOrDefault(e.Uuid));
            Logger.Info($"Process {newEvents.Count():N0} events from feed, total server events: {serverEvents.Count():N0}");
            var toSend = new List<EventAgentArgs>();
            var toRemove = new List<EventAgentArgs>();
            // Events are keyed by EventCode, falling back to Uuid, and compared through
            // GetEventHash strings; a pair is queued as an update only when y is active, keeping
            // both hashes for diagnostics.
            var stats = serverEvents.Synchronize(newEvents,
                xy => xy.EventCode ?? xy.Uuid, // Needs works with new / renewed events. For inactive events needs Uuid
                xy => GetEventHash(xy),
                x => toSend.Add(new EventAgentArgs(x, OperationType.Add)),
                (x, y, hashX, hashY) =>
                {
                    if (y.IsActive)
                    {
                        // To Update. Detect an add new event and an update.
                        toSend.Add(new EventAgentArgs(x, y, hashX.ToString(), hashY.ToString()));
                        Logger.Debug($"Event to update {y.EventCode} {x.Uuid} new,old \n {hashX} \n {hashY}");
                    }
                },
                y =>
                {
                    // Only active events are queued for removal; inactive ones are left as they
                    // are.
                    if (y.IsActive)
                    {
                        // To Remove
                        toRemove.Add(new EventAgentArgs(y, OperationType.Remove));
                    }
                });
            // The noAction figure comes from Synchronize's own statistics, not from the two lists
            // built here.
            Logger.Info((
                add: toSend.Count(ts => ts.Operation == OperationType.Add),
                update: toSend.Count(ts => ts.Operation == OperationType.Update),
                remove: toRemove.Count,
                none: stats.noAction
            ).ToStringLog());
            return (toSend.ToArray(), toRemove.ToArray());
        }

        OmniaServer.DataLayer.V5.Events.Event[] GetValidEvents(OmniaServer.DataLayer.V5.Events.Event[] events)
        {
            // A null input yields null and a set with no valid events yields an empty array; both
            // are returned early after logging.
            var validEvents = events?.Where(e => e.IsValid()).ToArray();
            if (validEvents == null || !validEvents.Any())
            {
                Logger.Info($"No valid events found: {events?.Length ?? 0} invalid events");
                return validEvents;
            }
            // Test for repeated Uid, sample Event test 92278c3f-8ff5-406c-aa91-bbec6e98b27a2019-09-26 12:41:13.2366568 (Subtype 3049)
            var repeats = validEvents.GroupBy(x => x.Uuid).Where(x => x.Count() > 1).Select(x => x.Key).ToArray();
            if (repeats.Any())
            {
                Logger.Warn($"Found {repeats.Length} repeat Uids: {repeats.ToString(",")}. Discart repeat events");
                validEvents = validEvents.GroupBy(x => x.Uuid).Select(g => g.First()).ToArray();
            }
            return validEvents.ToArray();
        }

        async Task<EventAgentArgs[]> SendUpdates(EventAgentArgs[] events)
        {
            // An empty batch returns at once without a REST call.
            if (!events.Any())
            {
                return events;
            }
            // Only each argument's NewEvent is mapped and sent; the argument objects themselves
            // are returned.
            var omniaEvents = this.mapperResolver.Map<List<OmniaServer.DataLayer.V5.Events.Event>>(events.Select(a => a.NewEvent)).ToArray();
            // Send Updates to server.
            var reports = await this.restClient.SendAsync(omniaEvents, true);

            // Server reports are attached to the argument objects, which then decide HasErrors for
            // the invalid count below.
            events.SetReports(reports);
            Logger.Info($"Send {events.Length} trusted events, {events.Count(e => e.HasErrors)} invalid");
            return events;
        }

        async Task<EventAgentArgs[]> SendTerminate(EventAgentArgs[] events)
        {
            if (!events.Any())
            {
                return events;
            }
            // Unlike SendUpdates, events are sent without going through the mapper, and the close
            // call's result is not inspected.
            var omniaEvents = events.Select(a => a.NewEvent).ToArray();
            // Send terminate to server.
            await this.restClient.CloseAsync(omniaEvents, true);
            Logger.Info($"Terminate events, {events.Count()}");
            return events;
        }

        string GetEventHash(OmniaServer.DataLayer.V5.Events.Event @event)
        {
            // Optimize to avoid check attributes of omnia that can be modified by other but are not important.
            bool hasArcs = @event.Location.Arcs != null && @event.Location.Arcs.Any();
            var points = new List<Point>();
            if (!hasArcs)
            {
                var geo = @event.Location.Geometry as GeoLineString;
                if (geo != null)
                {
                    points.AddRange(geo.Coordinates.Select(cp => new Point(Math.Round(cp[0], 6), Math.Round(cp[1], 6))));
                }
                else
                {
                    var point= @event.Location.Geometry as GeoPoint;
                    if (point!=null)
                    {
                        points.Add(new Point(Math.Round(point.Coordinates[0], 6), Math.Round(point.Coordinates[1], 6)));
                    }
                }
            }
            // A serializer round trip yields a separate object, so clearing Delegate below does
            // not change the event being synchronized.
            var cloned = this.serializer.Deserialize<OmniaServer.DataLayer.V5.Events.Event>(this.serializer.Serialize(@event));
            // An "Unassigned" delegate and a null delegate hash the same way.
            if ("Unassigned".Equals(cloned.Source.Delegate))
            {
                // Fix delegate if value is unassigned
                cloned.Source.Delegate = null;
            }
            // Only the fields below decide whether an event changed, and the whole object is
            // serialized as the hash string; times are cut to whole minutes, so 10:41:13 and
            // 10:41:59 hash alike, and parameters are limited to managed keys and sorted so their
            // order cannot matter.
            var clone = new
            {
                cloned.Reliability,
                Status = cloned.Status.Id,
                Type = cloned.Category.Type.Id,
                Subtype = cloned.Category.Subtype.Id,
                StartTime = cloned.StartTime?.Value.Value.Truncate(TimeSpan.FromSeconds(60)),
                EndTime = cloned.EndTime?.Value?.Truncate(TimeSpan.FromSeconds(60)),
                Classification = cloned.Classification.Id,
                cloned.CreatorUserName,
                cloned.AssigneeUserName,
                cloned.ValidatorUserName,
                cloned.Source, ArcProperties = hasArcs ? new List<string>(cloned.Location.Arcs.Select(p => p.Id).OrderBy(p => p)) : null,
                points,
                Parameters = new List<Parameter>(cloned.Parameters.Where(p => this.parametersKeyProvider.Keys.Contains(p.Key)).OrderBy(p => p.Key)),
                WktGeometry = GetWktGeometryHash(cloned.WktGeometry)
            };
            return this.serializer.Serialize(clone);
        }

        string GetWktGeometryHash(string wktGeometry)
        {
            // An empty or whitespace geometry contributes null to the hash.
            if (string.IsNullOrWhiteSpace(wktGeometry))
            {
                return null;
            }
            // Strips the prefix and brackets, turns commas into spaces, then formats each number
            // with 5 decimals using the invariant culture, e.g. "MULTIPOLYGON (((1.123456 2, 3
            // 4)))" gives "1.12346 2.00000 3.00000 4.00000".
            var parts = wktGeometry.Replace("MULTIPOLYGON ", "").Replace(")", "").Replace("(", "").Replace(", ", " ").Replace(",", " ")
                .Split(' ').Select(pp => Convert.ToDecimal(pp, System.Globalization.CultureInfo.InvariantCulture)).Select(pp => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F5}", pp)).ToArray();
            return string.Join(" ", parts);
        }
    }
}
