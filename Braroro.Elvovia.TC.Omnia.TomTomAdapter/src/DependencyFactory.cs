/*
 * Registers the adapter's parts with the chassis container: map matching support, the mapper
 * configuration, the route agent, one shared measurement manager, the command that inserts
 * collected measurements, the settings and CoreService.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.DataLayer.Mistic.Measuring;
using Braroro.Elvovia.TC.Libs.MapMatching;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis.Framework;
using Braroro.Elvovia.TC.Omnia.TomTomAdapter.Config;
using Braroro.Elvovia.TC.Omnia.TomTomAdapter.Data;
using Braroro.Elvovia.TC.Omnia.TomTomAdapter.TomTom;

namespace Braroro.Elvovia.TC.Omnia.TomTomAdapter {
    internal sealed class DependencyFactory : DependencyFactoryBase<DependencyFactory> {
        protected override void OnInitialize() {
            this.UseMapMatching();
            // Keyed by the mapper configuration's full type name.
            this.RegisterTypeAsSingleton<IMapperConfig, MapperConfig>(typeof(MapperConfig).FullName);
            this.RegisterType<ITomTomAgent, TomTomAgent>();
            // One manager: it keeps the arc lengths it loads with the network.
            this.RegisterTypeAsSingleton<IMeasurementManager, MeasurementManager>(null);
            // MeasurementInsert serves the command over MeasurementCollectedDto; unlike the
            // manager, it is registered without the singleton call.
            this.RegisterType<ICommand<MeasurementCollectedDto>, MeasurementInsert>();
            this.RegisterConfig<IAdapterConfig, AdapterConfig>();
            this.RegisterService<CoreService>();
        }
    }
}
