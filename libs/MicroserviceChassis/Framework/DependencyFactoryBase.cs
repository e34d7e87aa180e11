using System;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.Mapping.AutoMapper;
using Braroro.Elvovia.TC.Libs.StatusMap;

namespace Braroro.Elvovia.TC.Libs.MicroserviceChassis.Framework
{
    /// <summary>
    /// A program's registrations: the shared services, then the program's own in OnInitialize.
    /// </summary>
    public abstract class DependencyFactoryBase<T> : UnityDependencyFactory where T : DependencyFactoryBase<T>, new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() =>
        {
            var factory = new T();
            factory.RegisterTypeAsSingleton<IJsonSerializer, JsonSerializer>(null);
            factory.RegisterTypeAsSingleton<IMapperResolver, MapperResolver>(null);
            factory.RegisterTypeAsSingleton<IStatusMap, StatusMap.StatusMap>(null);
            factory.RegisterConfig<IDatabaseUseConfig, DatabaseUseConfig>();
            factory.OnInitialize();
            return factory;
        });

        /// <summary>
        /// The one factory of the program, initialized on first use.
        /// </summary>
        public static T Instance => instance.Value;

        protected abstract void OnInitialize();
    }
}
