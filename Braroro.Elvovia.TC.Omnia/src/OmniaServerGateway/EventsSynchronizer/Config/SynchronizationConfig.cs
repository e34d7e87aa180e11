using Braroro.Elvovia.TC.Libs.Abstractions.Config;

namespace Braroro.Elvovia.TC.Omnia.OmniaServerGateway.EventsSynchronizer.Config
{
    public interface ISynchronizationConfig
    {
        /// <summary>
        /// The files where a synchronization's results, the server's events and the feed's valid
        /// events are saved.
        /// </summary>
        string ResultEventsPath { get; }
        string ServerEventsRestPath { get; }
        string ServerEventsPath { get; }
        string NewEventsPath { get; }
        /// <summary>
        /// Whether event locations are matched to the road network's arcs.
        /// </summary>
        bool EnableMapMapping { get; }
        double MaxArcDistance { get; }
        int MatchArcsLimit { get; }
        int MaxDegreeOfParallelism { get; }
    }

    [ConfigSection("Synchronization")]
    public class SynchronizationConfig : ISynchronizationConfig
    {
        public string ResultEventsPath { get; set; }
        public string ServerEventsRestPath { get; set; }
        public string ServerEventsPath { get; set; }
        public string NewEventsPath { get; set; }
        public bool EnableMapMapping { get; set; }
        public double MaxArcDistance { get; set; } = 30;
        public int MatchArcsLimit { get; set; } = 5;
        public int MaxDegreeOfParallelism { get; set; } = -1;
    }
}
