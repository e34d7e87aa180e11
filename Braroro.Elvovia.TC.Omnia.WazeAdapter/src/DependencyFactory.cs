/*
 * Configures dependency injection for the adapter when the factory initializes. It pulls in the
 * events-synchronization and SharpKml spatial-reference modules, then registers the mapper
 * configuration, the Waze agent, the managed-parameters key provider, the adapter configuration
 * and the core service. Program hands this factory's instance to the chassis entry point.
 */
using Braroro.Elvovia.TC.Omnia.OmniaServerGateway.Events;
using Braroro.Elvovia.TC.Lib.SpatialReference.SharpKml;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Omnia.EventsSynchronization;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis.Framework;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze;
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Config;
using Braroro.Elvovia.TC.Libs.Abstractions;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter
{
    /// <summary>
    /// Represents an implementation of <see cref="DependencyFactoryBase{T}"/>.
    /// </summary>
    internal sealed class DependencyFactory : DependencyFactoryBase<DependencyFactory>
    {
        /// <inheritdoc/>
        protected override void OnInitialize()
        {
            this.UseOmniaEventsSynchronization().UseSpatialReferenceSharpKml();

            // The mapper configuration is registered as a singleton keyed by its full type name.
            this.RegisterTypeAsSingleton<IMapperConfig, MapperConfig>(typeof(MapperConfig).FullName);
            this.RegisterType<IWazeAgent, WazeAgent>();

            this.RegisterType<IManagedParametersKeyProvider, WazeManagedParametersKeyProvider>();

            // Adapter settings are bound through the configuration registration rather than as a
            // plain type.
            this.RegisterConfig<IAdapterConfig, AdapterConfig>();

            this.RegisterService<CoreService>();
        }
    }
}
