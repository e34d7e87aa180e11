/*
 * Fetches each configured route's details through one REST client per call and parses them,
 * keeping the order of the Routes setting.
 */
using Braroro.Elvovia.TC.Libs.MapMatching.TomTom;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft;
using Braroro.Elvovia.TC.Omnia.TomTomAdapter.Config;
using System;
using System.Linq;

namespace Braroro.Elvovia.TC.Omnia.TomTomAdapter.TomTom {
    /// <summary>
    /// Reads each configured route's details from the provider.
    /// </summary>
    public class TomTomAgent : ITomTomAgent {
        private readonly IAdapterConfig config;

        public TomTomAgent(IAdapterConfig config) {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public TomTomRoot[] GetRoutes() {
            var client = new RestClient(config.TomTomRest);
            // A null Routes setting makes Select throw; an empty one yields an empty array.
            return config.TomTomRest.Routes.Select(route => TomTomRoot.Deserialize(client.Get(route))).ToArray();
        }
    }
}
