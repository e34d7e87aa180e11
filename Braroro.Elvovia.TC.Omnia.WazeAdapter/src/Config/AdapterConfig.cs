/*
 * Settings for the Waze adapter, tagged with the "WazeAdapter" config section name. They hold a
 * timer, REST client settings with a list of endpoints, several identity strings, and separate
 * filter settings for alerts and jams. AlertConfig and JamConfig carry matching road-type, street
 * and validity options. Alerts add per-key minimum reliability and confidence values, while jams
 * map integer levels to strings.
 */
using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft.Config;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter.Config
{
    [ConfigSection("WazeAdapter")]
    public class AdapterConfig : IAdapterConfig
    {
        public TimerOptions Timer { get; set; }
        public WazeRestConfig WazeRest { get; set; }

        public string Source { get; set; }
        public string Delegate { get; set; }
        public string CreatorUser { get; set; }
        public string ValidatorUser { get; set; }
        /// <summary>
        /// Alert and Jam start as empty instances, so reading their members before any values are
        /// assigned finds null collections and false flags rather than a null section.
        /// </summary>
        public AlertConfig Alert { get; set; } = new AlertConfig();
        public JamConfig Jam { get; set; } = new JamConfig();

        public string WazeFeedContentSimulation { get; set; } 
    }

    public class AlertConfig
    {
        public bool IsReadOnly { get; set; }
        public bool IsValid { get; set; }
        public int[] RoadTypes { get; set; }
        public Dictionary<string, string> Types { get; set; }
        public Dictionary<string, int> MinReliability { get; set; }
        public Dictionary<string, int> MinConfidence { get; set; }
        public IEnumerable<string> IncludedStreets { get; set; }
        public bool FilterStreets { get; set; }
    }
    public class JamConfig
    {
        public bool IsReadOnly { get; set; }
        public bool IsValid { get; set; }
        public int[] RoadTypes { get; set; }
        public Dictionary<int, string> Levels { get; set; }
        public IEnumerable<string> IncludedStreets { get; set; }
        public bool FilterStreets { get; set; }
    }

    public class WazeRestConfig : RestClientConfiguration
    {
        public string[] EndPoints { get; set; }
    }
}
