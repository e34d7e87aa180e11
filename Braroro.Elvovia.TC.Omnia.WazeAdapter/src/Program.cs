using System;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter
{
    /// <summary>
    /// Provides an entry point for the application.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Executes a service.
        /// </summary>
        /// <returns>
        /// A <see cref="Task"/> representing the operation.
        /// </returns>
        public static async Task Main()
        {
            // Startup and hosting are handed to the chassis ServiceProgram, using the shared
            // DependencyFactory instance for all registrations.
            await ServiceProgram.Main(DependencyFactory.Instance);
        }
    }
}
