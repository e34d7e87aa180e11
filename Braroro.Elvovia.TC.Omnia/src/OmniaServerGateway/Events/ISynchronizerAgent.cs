using Braroro.Elvovia.TC.Omnia.EventsSynchronization;
using OmniaServer.DataLayer.V5.Events;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Omnia.OmniaServerGateway.Events
{
    /// <summary>
    /// Keeps the Omnia server's events in step with a feed.
    /// </summary>
    public interface ISynchronizerAgent
    {
        /// <summary>
        /// Sends the new valid events, updates the changed active ones and terminates the active
        /// ones gone from the feed.
        /// </summary>
        EventAgentArgs[] Process(Event[] events);

        EventAgentArgs[] AddOrUpdate(Event[] events);

        EventAgentArgs[] Terminate(Event[] events);

        Task<Event[]> GetServerEvents();
    }

    /// <summary>
    /// Changes or drops feed events before they are compared with the server's.
    /// </summary>
    public interface IValidEventsFilter
    {
        Event[] Filter(Event[] newEvents, Event[] serverEvents);
    }

    /// <summary>
    /// The parameter keys that count when events are compared.
    /// </summary>
    public interface IManagedParametersKeyProvider
    {
        IEnumerable<string> Keys { get; }
    }
}
