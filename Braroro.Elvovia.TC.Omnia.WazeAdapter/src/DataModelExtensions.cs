using Braroro.Italia.TC.Libs.GeoJson;
using Braroro.Elvovia.TC.Libs.Abstractions.Extensions;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Config;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.DTO;
using System;
using System.Linq;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter
{
    /// <summary>
    /// Provides convenience extension methods for DTO classes.
    /// </summary>
    internal static class DataModelExtensions
    {
        /// <summary>
        /// Determines whether an <see cref="Alert"/> instance is valid for re-publication in this context.
        /// </summary>
        /// <param name="a">
        /// The <see cref="Alert"/> instance to check.
        /// </param>
        /// <param name="config">
        /// A configuration object that determines the validity criteria.
        /// </param>
        /// <returns>
        /// A <see cref="bool"/> value.
        /// </returns>
        public static bool IsValid(this Alert a, AlertConfig config)
        {
            // Every condition must hold for the alert to pass. The alert's Category must be a key
            // in config.Types; a non-empty Type alone is not enough. Reliability and confidence
            // thresholds are looked up by Category through GetOrDefault, so a category with no
            // configured minimum falls back to that extension's default. The street check applies
            // only when FilterStreets is set, whereas the road type must always appear in RoadTypes.
            return !string.IsNullOrWhiteSpace(a.Uuid) &&
                a.PubMillis != 0 &&
                !string.IsNullOrWhiteSpace(a.Type) &&
                config.Types.ContainsKey(a.Category) &&
                a.Location != null &&
                a.Reliability >= config.MinReliability.GetOrDefault(a.Category) &&
                a.Confidence >= config.MinConfidence.GetOrDefault(a.Category) &&
                (!config.FilterStreets || config.IncludedStreets.Contains(a.Street)) &&
                config.RoadTypes.Contains(a.RoadType);
        }

        /// <summary>
        /// Determines whether an <see cref="Jam"/> instance is valid for re-publication in this context.
        /// </summary>
        /// <param name="j">
        /// The <see cref="Jam"/> instance to check.
        /// </param>
        /// <param name="config">
        /// A configuration object that determines the validity criteria.
        /// </param>
        /// <returns>
        /// A <see cref="bool"/> value.
        /// </returns>
        public static bool IsValid(this Jam j, JamConfig config)
        {
            // Unlike alerts, a jam's Uuid is numeric and zero counts as missing. A jam needs at
            // least one point in Line and a Level that is a key in config.Levels. The street
            // filter applies only when FilterStreets is set, while RoadTypes is always enforced.
            return j.Uuid != 0 &&
                j.PubMillis != 0 &&
                !string.IsNullOrWhiteSpace(j.Type) &&
                j.Line != null &&
                j.Line.Count > 0 &&
                config.Levels.ContainsKey(j.Level) &&
                (!config.FilterStreets || config.IncludedStreets.Contains(j.Street)) &&
                config.RoadTypes.Contains(j.RoadType);
        }
    }
}
