/*
 * Registers the REST alarm provider, its AutoMapper mappings and the insert command, but only when
 * the database use configuration lists REST.
 */
using System.Linq;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.DataLayer.Alarms;
using Braroro.Elvovia.TC.Libs.DataLayer.Rest.Alarms;

namespace Braroro.Elvovia.TC.Libs.DataLayer.Rest
{
    public static class DependencyFactoryExtensions
    {
        public static IDependencyFactory UseDataLayerRest(
            this IDependencyFactory dependencyFactory)
        {
            // The configuration is resolved from the same factory, so it must already be
            // registered. If it resolves to null, or its Use list has no entry equal to
            // Constants.Database, the factory is returned without any registrations.
            var databaseUse = ((IDependencyResolver)dependencyFactory).Resolve<IDatabaseUseConfig>()?.Use;
            if (databaseUse == null ||
                !databaseUse.Any(x => x == Constants.Database))
            {
                // Only if used
                return dependencyFactory;
            }

            dependencyFactory.RegisterType<IAlarmProvider, AlarmProvider>("AlarmProvider");
            dependencyFactory.RegisterTypeAsSingleton<IMapperConfig, AlarmMappings>("AlarmMappings");
            dependencyFactory.RegisterType<IInsertCommand, AlarmInsert>();

            return dependencyFactory;
        }
    }
}
