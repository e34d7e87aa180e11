/*
 * Each timer tick reads the feed through the agent and keeps the alerts and jams that pass their
 * configured validity checks. It maps them to Omnia events, passes the combined array to the
 * synchronizer and logs the counts. A null alert or jam list counts as empty. Start arms the
 * timer; Stop disposes it and does nothing before Start.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Omnia.OmniaServerGateway.Events;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Config;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.DTO;
using OmniaServer.DataLayer.V5.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter
{
    /// <summary>
    /// On each tick, synchronizes the Omnia server with the valid alerts and jams of the feed.
    /// </summary>
    public class CoreService : IService
    {
        private readonly IWazeAgent agent;
        private readonly ISynchronizerAgent synchronizer;
        private readonly IMapperResolver mapper;
        private readonly IAdapterConfig config;
        private Timer timer;

        public CoreService(IWazeAgent agent, ISynchronizerAgent synchronizer, IMapperResolver mapper, IAdapterConfig config)
        {
            this.agent = agent ?? throw new ArgumentNullException(nameof(agent));
            this.synchronizer = synchronizer ?? throw new ArgumentNullException(nameof(synchronizer));
            this.mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public void Start() => timer = config.Timer.Start(Tick);

        public void Stop() => timer?.Dispose();

        public void Tick()
        {
            var feed = agent.GetFeed();
            // The feed is written through its ToString.
            Logger.Info($"Feed {feed}");
            var alerts = (feed.Alerts ?? new List<Alert>()).Where(a => a.IsValid(config.Alert)).ToArray();
            var jams = (feed.Jams ?? new List<Jam>()).Where(j => j.IsValid(config.Jam)).ToArray();
            // Alert events come before jam events in the array sent.
            var events = mapper.Map<Event[]>(alerts).Concat(mapper.Map<Event[]>(jams)).ToArray();
            var results = synchronizer.Process(events);
            // "Sent" counts every result, refused ones included; for example, 10 results with 2
            // errors log 10 sent, 2 refused.
            Logger.Info($"{alerts.Length} alerts and {jams.Length} jams synchronized: {results.Length} sent, {results.Count(r => r.HasErrors)} refused");
        }
    }
}
