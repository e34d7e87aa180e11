using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Omnia.OmniaServerGateway;
using Braroro.Elvovia.TC.Omnia.OmniaServerGateway.Events;
using Braroro.Elvovia.TC.Omnia.OmniaServerGateway.EventsSynchronizer.Config;
using Braroro.Elvovia.TC.Libs.MapMatching;

namespace Braroro.Elvovia.TC.Omnia.EventsSynchronization
{
    /// <summary>
    /// Defines extension methods for <see cref="IDependencyFactory"/>.
    /// </summary>
    public static class DependencyFactoryExtensions
    {
        /// <summary>
        /// Adds necessary reference to omnia events synchronization to the dependency factory.
        /// </summary>
        /// <param name="dependencyFactory">The instance to configure.</param>
        /// <returns>The input <see cref="IDependencyFactory"/> instance.</returns>
        public static IDependencyFactory UseOmniaEventsSynchronization(this IDependencyFactory dependencyFactory)
        {
            // Registers the synchronizer together with its config, event filter and parameter key
            // provider.
            dependencyFactory.RegisterType<ISynchronizerAgent, SynchronizerAgent>();
            dependencyFactory.RegisterConfig<ISynchronizationConfig, SynchronizationConfig>();
            // Registered under a name, so resolving this filter needs the name
            // MergeServerEventsInfoFilter.
            dependencyFactory.RegisterType<IValidEventsFilter, MergeServerEventsInfoFilter>(nameof(MergeServerEventsInfoFilter));
            dependencyFactory.RegisterType<IManagedParametersKeyProvider, DefaultManagedParametersKeyProvider>();
            // Map matching and the server gateway are added too, because the synchronizer depends
            // on both; the same factory is returned for chaining.
            return dependencyFactory.UseMapMatching().UseOmniaServerGateway();
        }
    }
}
