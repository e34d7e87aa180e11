/*
 * Holds one event being synchronized, with its operation and, for updates, the server's copy and
 * both hashes, plus the HTTP status and errors written back by SetReport.
 */
using OmniaServer.DataLayer.V5.Events;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.EventsSynchronization
{
    public class EventAgentArgs
    {
        public EventAgentArgs()
        {
        }

        public EventAgentArgs(Event @event, OperationType operation)
        {
            this.NewEvent = @event ?? throw new System.ArgumentNullException(nameof(@event));
            this.Operation = operation;
        }

        /// <summary>
        /// An update needs all four values; any null throws, and the operation is always Update.
        /// </summary>
        public EventAgentArgs(Event newEvent, Event srvEvent, string newEventHash, string srvEventHash)
        {
            this.NewEvent = newEvent ?? throw new System.ArgumentNullException(nameof(newEvent));
            this.SrvEvent = srvEvent ?? throw new System.ArgumentNullException(nameof(srvEvent));
            this.NewEventHash = newEventHash ?? throw new System.ArgumentNullException(nameof(newEventHash));
            this.SrvEventHash = srvEventHash ?? throw new System.ArgumentNullException(nameof(srvEventHash));
            this.Operation = OperationType.Update;
        }

        public Event NewEvent { get; set; }

        public Event SrvEvent { get; set; }

        public string NewEventHash { get; set; }

        public string SrvEventHash { get; set; }

        public OperationType Operation { get; set; }

        public string HttpStatus { get; set; }

        public List<string> Errors { get; set; }

        /// <summary>
        /// A null list and an empty list both mean no errors.
        /// </summary>
        public bool HasErrors => this.Errors != null && this.Errors.Count > 0;

        /// <summary>
        /// Prints the new event's uuid, adding " : status" only when a status is set; a missing
        /// event prints only the status part.
        /// </summary>
        public override string ToString() => this.NewEvent?.Uuid + (this.HttpStatus != null ? " : " + this.HttpStatus : string.Empty);
    }
}
