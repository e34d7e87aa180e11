/*
 * Copies server-held fields onto incoming events that share a uuid with a server event, so the
 * server's values for those fields are kept. Events without a match pass through unchanged, and
 * the same array is returned after in-place edits.
 */
using OmniaServer.DataLayer.V5.Events;
using Braroro.Elvovia.Libs.Serialization;
using System.Linq;

namespace Braroro.Elvovia.TC.Omnia.OmniaServerGateway.Events
{
    public class MergeServerEventsInfoFilter : IValidEventsFilter
    {
        private readonly IJsonSerializer serializer;
        public MergeServerEventsInfoFilter(IJsonSerializer serializer)
        {
            this.serializer = serializer;
        }

        public Event[] Filter(Event[] newEvents, Event[] serverEvents)
        {
            // Server events with blank uuids are skipped; two server events with the same uuid
            // make ToDictionary throw.
            var serverEventsByUuid = serverEvents
                .Where(se => !string.IsNullOrWhiteSpace(se.Uuid))
                .ToDictionary(e => e.Uuid);

            foreach (var newEvent in newEvents)
            {
                if (serverEventsByUuid.TryGetValue(newEvent.Uuid, out var serverEvent))
                {
                    // A serialize and deserialize round trip gives fresh objects, so the new event
                    // shares no references with the server event.
                    var serverEventCopyDueToDataAssociations = this.serializer.Deserialize<Event>(this.serializer.Serialize(serverEvent));

                    newEvent.Description = serverEventCopyDueToDataAssociations.Description;
                    newEvent.Notes = serverEventCopyDueToDataAssociations.Notes;
                    newEvent.IncidentAttributes = serverEventCopyDueToDataAssociations.IncidentAttributes;

                    newEvent.Attachments = serverEventCopyDueToDataAssociations.Attachments;

                    newEvent.AssigneeUserName = serverEventCopyDueToDataAssociations.AssigneeUserName;
                    newEvent.ValidatorUserName = serverEventCopyDueToDataAssociations.ValidatorUserName;
                    newEvent.CreatorUserName = serverEventCopyDueToDataAssociations.CreatorUserName;

                    newEvent.Details = serverEventCopyDueToDataAssociations.Details;
                    newEvent.PlannedStopTime = serverEventCopyDueToDataAssociations.PlannedStopTime;
                    newEvent.Published = serverEventCopyDueToDataAssociations.Published;

                    // The new event's parameters win: only server parameters whose key is not
                    // already present are appended.
                    var newEventParameterKeys = newEvent.Parameters.Select(nep => nep.Key);
                    newEvent.Parameters.AddRange(serverEventCopyDueToDataAssociations.Parameters.Where(p => !newEventParameterKeys.Contains(p.Key)));
                }
            }
            
            return newEvents;
        }
    }
}
