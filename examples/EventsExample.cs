/*
 * Command-line example: the first argument chooses the operation and the second names a JSON file
 * of events. For each result it prints the operation, the result itself, the new event's code and
 * its errors joined by " | ".
 */
using Braroro.Elvovia.TC.Libs.MicroserviceChassis.Framework;
using Braroro.Elvovia.TC.Omnia.EventsSynchronization;
using Braroro.Elvovia.TC.Omnia.OmniaServerGateway.Events;
using OmniaServer.DataLayer.V5.Events;
using Newtonsoft.Json;
using Braroro.Elvovia.TC.Libs.Abstractions.Extensions;
using System;
using System.IO;

namespace Examples
{
    sealed class EventsFactory : DependencyFactoryBase<EventsFactory>
    {
        protected override void OnInitialize()
        {
            this.UseOmniaEventsSynchronization();
        }
    }

    /// <summary>
    /// Runs process, addorupdate or terminate on the events of a JSON file against the Omnia
    /// server and prints what was done.
    /// </summary>
    static class EventsExample
    {
        public static void Run(string[] args)
        {
            var agent = EventsFactory.Instance.Resolve<ISynchronizerAgent>();
            // args[1] is read before the operation is chosen, so both arguments are required.
            var events = JsonConvert.DeserializeObject<Event[]>(File.ReadAllText(args[1]));
            // Any first argument other than addorupdate or terminate runs Process, so "process"
            // needs no case of its own.
            var results = args[0] switch
            {
                "addorupdate" => agent.AddOrUpdate(events),
                "terminate" => agent.Terminate(events),
                _ => agent.Process(events)
            };
            foreach (var result in results)
            {
                Console.WriteLine($"{result.Operation} {result} code {result.NewEvent.EventCode} {result.Errors.ToString(" | ")}");
            }
        }
    }
}
