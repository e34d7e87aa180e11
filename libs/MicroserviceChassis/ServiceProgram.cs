/*
 * Runs a console host. It resolves every IService registration, starts them in order, waits for
 * SIGINT or SIGTERM, and then stops them in that same order before logging the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;

namespace Braroro.Elvovia.TC.Libs.MicroserviceChassis
{
    public static class ServiceProgram
    {
        /// <summary>
        /// Starts every registered service and stops them on Ctrl+C or SIGTERM.
        /// </summary>
        public static async Task Main(IDependencyResolver resolver)
        {
            // The list is materialized once, so the instances that are stopped are the same ones
            // that were started.
            var services = resolver.Resolve<IEnumerable<IService>>().ToArray();
            var stopped = new TaskCompletionSource();
            // Setting Cancel keeps the runtime from ending the process on the signal, so the stop
            // loop still runs. TrySetResult lets a second signal pass without throwing.
            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stopped.TrySetResult(); });
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stopped.TrySetResult(); });
            foreach (var service in services)
            {
                Logger.Info($"Starting {service.GetType().Name}");
                service.Start();
            }
            await stopped.Task;
            foreach (var service in services)
            {
                service.Stop();
            }
            Logger.Info("Stopped");
        }
    }
}
