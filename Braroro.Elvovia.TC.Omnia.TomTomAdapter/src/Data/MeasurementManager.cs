/*
 * Turns TomTom detailed segments into one measurement per matched arc and hands each one to a
 * command. When the map-matching router reports it is not initialized, Process loads it with the
 * topology's nodes and arcs and caches each arc's length, which Map later needs for travel time.
 * Each valid segment is matched and its shape points are grouped by arc. Every measurement is
 * built from a clone of the configured default and stamped with one shared local time.
 * Measurements and their mapped DTOs are written to JSON files before the DTOs are executed.
 */
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions.Extensions;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.DataLayer.Mistic.Measuring;
using Braroro.Elvovia.TC.Libs.DataLayer.Topology;
using Braroro.Elvovia.TC.Libs.MapMatching.TomTom;
using Braroro.Elvovia.TC.Omnia.TomTomAdapter.Config;
using Braroro.Elvovia.TC.Omnia.TomTomAdapter.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.TC.Libs.Abstractions;
using static Braroro.Elvovia.TC.Libs.Abstractions.Mapping.IMapperResolverExtensions;

namespace Braroro.Elvovia.TC.Omnia.TomTomAdapter.Data {

    public class MeasurementManager : IMeasurementManager {
        /// <summary>
        /// Multiplies length over speed in Map: a length of 100 at a speed of 36 gives 100 / 36 *
        /// 3.6 = 10.
        /// </summary>
        private const float TravelTimeMultiplicator = 3.6f;

        private readonly IMapMatchingRouter mapMatching;
        private readonly ITopologyAgent topologyAgent;
        private readonly IMapperResolver mapperResolver;
        private readonly ICommand<MeasurementCollectedDto> command;
        private readonly IJsonSerializer serializer;

        public readonly IAdapterConfig config;
        /// <summary>
        /// Arc code to length; set only in the loading branch of Process and read by Map for every
        /// matched arc.
        /// </summary>
        private Dictionary<uint, float> arcsLength;

        public MeasurementManager(IMapMatchingRouter mapMatching,
                                       ITopologyAgent topologyAgent,
                                       IMapperResolver mapperResolver,
                                       ICommand<MeasurementCollectedDto> command,
                                       IJsonSerializer serializer,
                                       IAdapterConfig config) {
            this.mapMatching = mapMatching ?? throw new ArgumentNullException(nameof(mapMatching));
            this.topologyAgent = topologyAgent ?? throw new ArgumentNullException(nameof(topologyAgent));
            this.mapperResolver = mapperResolver ?? throw new ArgumentNullException(nameof(mapperResolver));
            this.command = command ?? throw new ArgumentNullException(nameof(command));
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public void Process(TomTomRoot[] roots) {
            if (!mapMatching.IsInitialized) {
                Logger.Info("Loading Network for Map Matching...");
                var arcs = topologyAgent.SelectArcs();
                // ToDictionary throws if two arcs share a code.
                arcsLength = arcs.ToDictionary(a => a.Code, a => a.Length);
                mapMatching.Load(config.MaxArcDistance, topologyAgent.SelectNodes(), arcs);
            }

            Logger.Info("Resolve Map Matching");
            // Taken once so all measurements from one call share the same Time.
            var now = Clock.Now.ToLocalTime();
            // Shape points without an arc are dropped and the rest are grouped by arc, so a
            // segment matching arcs 7, 7, 9 yields two measurements.
            var measurements = roots.SelectMany(root => root.DetailedSegments)
                                    .Where( segment => segment.IsValid)
                                    .SelectMany(segment => mapMatching.ResolveTomTom(segment).Shape
                                                                       .Where( match => match.Arc != default)
                                                                       .GroupBy(match => match.Arc)
                                                                       .Select(match => Map(match.Key, now, segment)))
                                    .ToArray();
            if (!measurements.Any()) {
                Logger.Info("No valid measurements found");
                return;
            }
            Logger.Info($"Insert {measurements.Length} measurements");
            // Deferred query: the mapping runs again each time it is enumerated.
            var measurementsCollected = measurements.Select(m => mapperResolver.Map<MeasurementCollectedDto>(m));
            // Write results are ignored, so a failed write does not stop the commands.
            serializer.TrySerializeFile(@"Data\\MeasurementsTomTom.json", measurements, out var ex);
            serializer.TrySerializeFile(@"Data\\MeasurementsCollected.json", measurementsCollected, out ex);
            measurementsCollected.ForEachItem(m => command.Execute(m));
        }
        private TomTomMeasurement Map(uint arc, DateTime now, DetailedSegment segment) {
            return mapperResolver.Map(segment, config.DefaultMeasurement.Clone(),
                (src,dest) => {
                    dest.IdArc = arc;
                    dest.Time= now;
                    // Uses the speed already on dest; a zero speed gives infinity, and an arc
                    // missing from arcsLength throws.
                    dest.TTime= arcsLength[arc] / dest.Speed * TravelTimeMultiplicator;
                });
        }

    }
}
