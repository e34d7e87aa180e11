/*
 * Each timer tick fetches every configured route from the provider, logs how many were read and
 * passes them to the measurement manager for storage. Start arms the timer from the configured
 * options; Stop disposes it and does nothing before Start.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Omnia.TomTomAdapter.Config;
using Braroro.Elvovia.TC.Omnia.TomTomAdapter.Data;
using Braroro.Elvovia.TC.Omnia.TomTomAdapter.TomTom;
using System;
using System.Threading;

namespace Braroro.Elvovia.TC.Omnia.TomTomAdapter {
    /// <summary>
    /// On each tick, stores the measurements of the configured routes.
    /// </summary>
    public class CoreService : IService {
        private readonly ITomTomAgent agent;
        private readonly IMeasurementManager manager;
        private readonly IAdapterConfig config;
        private Timer timer;

        public CoreService(ITomTomAgent agent, IMeasurementManager manager, IAdapterConfig config) {
            this.agent = agent ?? throw new ArgumentNullException(nameof(agent));
            this.manager = manager ?? throw new ArgumentNullException(nameof(manager));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public void Start() => timer = config.Timer.Start(Tick);

        public void Stop() => timer?.Dispose();

        public void Tick() {
            var routes = agent.GetRoutes();
            Logger.Info($"{routes.Length} routes read");
            // An exception from the fetch ends the tick before the manager sees any route.
            manager.Process(routes);
        }
    }
}
