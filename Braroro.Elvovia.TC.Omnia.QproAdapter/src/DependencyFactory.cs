/*
 * Wires the adapter into the chassis container: event synchronization support, the mapper
 * configuration as a named singleton, the coordinate converter, the feature agent, the adapter
 * settings, and CoreService as the hosted service.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis.Framework;
using Braroro.Elvovia.TC.Omnia.EventsSynchronization;
using Braroro.Elvovia.TC.Omnia.QproAdapter.Config;
using Braroro.Elvovia.TC.Omnia.QproAdapter.Qpro;
using Braroro.Elvovia.TC.Omnia.QproAdapter.Qpro.Mapping;

namespace Braroro.Elvovia.TC.Omnia.QproAdapter
{
    internal sealed class DependencyFactory : DependencyFactoryBase<DependencyFactory>
    {
        protected override void OnInitialize()
        {
            this.UseOmniaEventsSynchronization();
            // Registered under the class's full name, which keys it apart from other IMapperConfig
            // singletons.
            this.RegisterTypeAsSingleton<IMapperConfig, MapperConfig>(typeof(MapperConfig).FullName);
            this.RegisterType<ICoordinateConverter, CoordinateConverter>();
            this.RegisterType<IQproAgent, QproAgent>();
            this.RegisterConfig<IAdapterConfig, AdapterConfig>();
            this.RegisterService<CoreService>();
        }
    }
}
