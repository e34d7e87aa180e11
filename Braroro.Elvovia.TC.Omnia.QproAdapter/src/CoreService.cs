/*
 * Runs one synchronization round per timer tick. It reads road occupations and diversion plans
 * through the agent, maps both to Omnia events, sets each event's Uuid from its parameters and
 * hands the combined array to the synchronizer. Start must run before any tick; Stop disposes the
 * timer and does nothing if Start never ran.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Omnia.OmniaServerGateway.Events;
using Braroro.Elvovia.TC.Omnia.QproAdapter.Config;
using Braroro.Elvovia.TC.Omnia.QproAdapter.Qpro;
using OmniaServer.DataLayer.V5.Events;
using System;
using System.Linq;
using System.Threading;

namespace Braroro.Elvovia.TC.Omnia.QproAdapter
{
    /// <summary>
    /// On each tick, synchronizes the Omnia server with the road occupations and diversion plans.
    /// </summary>
    public class CoreService : IService
    {
        private readonly IQproAgent agent;
        private readonly ISynchronizerAgent synchronizer;
        private readonly IMapperResolver mapper;
        private readonly IAdapterConfig config;
        private Timer timer;

        public CoreService(IQproAgent agent, ISynchronizerAgent synchronizer, IMapperResolver mapper, IAdapterConfig config)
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
            var occupations = agent.GetRoadOccupations();
            var plans = agent.GetDiversionPlans();
            // Occupation events precede plan events in the array sent to the synchronizer.
            var events = mapper.Map<Event[]>(occupations).Concat(mapper.Map<Event[]>(plans)).ToArray();
            // An event is known by its "Uuid" parameter.
            foreach (var e in events)
            {
                // First throws InvalidOperationException when a mapped event has no "Uuid"
                // parameter, which ends the tick before anything is sent.
                e.Uuid = e.Parameters.First(p => p.Key == "Uuid").Value;
            }
            var results = synchronizer.Process(events);
            // The refused count is taken from the same results, so "sent" includes the refused
            // ones; for example, 8 results with 3 errors log 8 sent, 3 refused.
            Logger.Info($"{occupations.Length} road occupations and {plans.Length} diversion plans synchronized: {results.Length} sent, {results.Count(r => r.HasErrors)} refused");
        }
    }
}
