/*
 * Builds a single AutoMapper mapper on first use of Map from the injected configs, keeping only
 * those that are MapperConfigBase, and hands that mapper back to each profile so its protected Map
 * works. Lazy's default mode runs the build once, even under concurrent first calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;

namespace Braroro.Elvovia.TC.Libs.Mapping.AutoMapper
{
    /// <summary>
    /// Builds one mapper, on first use, from every registered <see cref="IMapperConfig"/>.
    /// </summary>
    public class MapperResolver : IMapperResolver
    {
        private readonly Lazy<IMapper> mapper;

        public MapperResolver(IEnumerable<IMapperConfig> configs)
        {
            mapper = new Lazy<IMapper>(() =>
            {
                var profiles = configs.OfType<MapperConfigBase>().ToList();
                // Each profile's maps must be registered before the MapperConfiguration below is
                // built from them.
                profiles.ForEach(p => p.RegisterMappings());
                var result = new MapperConfiguration(cfg => profiles.ForEach(cfg.AddProfile)).CreateMapper();
                // This comes after the build, so a profile's protected Map can be used only from
                // mapping code that runs after the mapper exists.
                profiles.ForEach(p => p.SetMapper(result));
                return result;
            });
        }

        public T Map<T>(object source) => mapper.Value.Map<T>(source);

        public TDestination Map<TSource, TDestination>(TSource source, TDestination destination) =>
            mapper.Value.Map(source, destination);
    }
}
