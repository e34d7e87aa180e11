/*
 * Talks to the Omnia server's events API over REST. It reads every event, posts events to store or
 * update them and posts events to close them, all through one private helper that builds each
 * request. It also defines an identity mapping for events and a factory extension that adds the
 * server settings, this client and that mapping to a container.
 */
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Mapping.AutoMapper;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft.Config;
using OmniaServer.DataLayer.V4.Events;
using OmniaServer.DataLayer.V5.Events;
using System.Net.Http;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Omnia.OmniaServerGateway
{
    /// <summary>
    /// The Omnia server's events API.
    /// </summary>
    public interface IEventRestClient
    {
        Task<Event[]> GetAllAsync();

        /// <summary>
        /// Stores new events and updates known ones; one report an event, in order.
        /// </summary>
        Task<EvtRequestReport[]> SendAsync(Event[] events, bool trusted);

        Task CloseAsync(Event[] events, bool trusted);
    }

    [ConfigSection("OmniaServer")]
    public class OmniaServerConfig : RestClientConfiguration
    {
    }

    public class EventRestClient : IEventRestClient
    {
        private readonly RestClient client;
        private readonly IJsonSerializer serializer;

        public EventRestClient(OmniaServerConfig config, IJsonSerializer serializer)
        {
            // One REST client per instance, reused for every call.
            this.client = new RestClient(config);
            this.serializer = serializer;
        }

        public async Task<Event[]> GetAllAsync() =>
            serializer.Deserialize<Event[]>(await SendAsync(HttpMethod.Get, "events", null, false));

        public async Task<EvtRequestReport[]> SendAsync(Event[] events, bool trusted) =>
            serializer.Deserialize<EvtRequestReport[]>(await SendAsync(HttpMethod.Post, "events", events, trusted));

        /// <summary>
        /// The close answer's body is read but not deserialized.
        /// </summary>
        public Task CloseAsync(Event[] events, bool trusted) => SendAsync(HttpMethod.Post, "events/close", events, trusted);

        private async Task<string> SendAsync(HttpMethod method, string endPoint, Event[] events, bool trusted)
        {
            var request = client.CreateRequest();
            request.EndPoint = endPoint;
            request.Method = method;
            request.AddHeaderAccept("application/json");
            // Only requests that carry events get the trusted flag and a JSON body, so GetAllAsync
            // sends neither.
            if (events != null)
            {
                request.AddParameter(new RestParameter("trusted", trusted ? "true" : "false"));
                request.AddStringContent(serializer.Serialize(events), "application/json");
            }
            // The response is disposed once read. EnsureSuccessStatusCode throws
            // HttpRequestException on a non-success status, so callers never deserialize an error
            // body.
            using var response = await client.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
    }

    /// <summary>
    /// Copies events, as the synchronizer maps the server's events and those it sends.
    /// </summary>
    public class EventMappings : MapperConfigBase
    {
        protected override void OnRegisterMappings()
        {
            CreateMap<Event, Event>();
        }
    }

    public static class DependencyFactoryExtensions
    {
        public static IDependencyFactory UseOmniaServerGateway(this IDependencyFactory dependencyFactory)
        {
            dependencyFactory.RegisterConfig<OmniaServerConfig, OmniaServerConfig>();
            dependencyFactory.RegisterType<IEventRestClient, EventRestClient>();
            // Named by its full type name, which keeps it apart from other IMapperConfig
            // singletons.
            dependencyFactory.RegisterTypeAsSingleton<IMapperConfig, EventMappings>(typeof(EventMappings).FullName);
            return dependencyFactory;
        }
    }
}
