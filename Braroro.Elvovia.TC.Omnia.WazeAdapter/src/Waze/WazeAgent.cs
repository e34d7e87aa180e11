/*
 * Builds one feed, either from a simulation file or by querying every configured endpoint and
 * merging the answers into a single Root.
 */
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Config;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.DTO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze
{
    public interface IWazeAgent
    {
        /// <summary>
        /// The alerts and jams of every configured endpoint.
        /// </summary>
        Root GetFeed();
    }

    public class WazeAgent : IWazeAgent
    {
        private readonly IAdapterConfig config;
        private readonly IJsonSerializer serializer;

        public WazeAgent(IAdapterConfig config, IJsonSerializer serializer)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        }

        public Root GetFeed()
        {
            // A non-blank simulation path takes precedence, and the REST settings are then not
            // read at all.
            if (!string.IsNullOrWhiteSpace(config.WazeFeedContentSimulation))
            {
                return serializer.Deserialize<Root>(File.ReadAllText(config.WazeFeedContentSimulation));
            }
            var client = new RestClient(config.WazeRest);
            // Endpoints are read in order through one client; a failure at any of them ends the
            // whole call.
            var feeds = config.WazeRest.EndPoints.Select(e => serializer.Deserialize<Root>(client.Get(e))).ToList();
            // Times come from the first endpoint only, and are null when there is none. Alerts and
            // jams of all endpoints are concatenated, with null lists counting as empty; for
            // example, answers with 3 and 2 alerts give 5.
            return new Root
            {
                StartTime = feeds.FirstOrDefault()?.StartTime,
                EndTime = feeds.FirstOrDefault()?.EndTime,
                Alerts = feeds.SelectMany(f => f.Alerts ?? new List<Alert>()).ToList(),
                Jams = feeds.SelectMany(f => f.Jams ?? new List<Jam>()).ToList()
            };
        }
    }
}
