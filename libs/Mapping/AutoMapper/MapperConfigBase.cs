using AutoMapper;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;

namespace Braroro.Elvovia.TC.Libs.Mapping.AutoMapper
{
    /// <summary>
    /// An AutoMapper profile whose mappings are registered when the resolver builds its
    /// configuration, after the derived class is constructed.
    /// </summary>
    public abstract class MapperConfigBase : Profile, IMapperConfig
    {
        private IMapper mapper;

        protected abstract void OnRegisterMappings();

        internal void RegisterMappings()
        {
            OnRegisterMappings();
        }

        internal void SetMapper(IMapper value)
        {
            mapper = value;
        }

        /// <summary>
        /// Maps through the resolver's mapper, e.g. from an AfterMap.
        /// </summary>
        protected TDestination Map<TSource, TDestination>(TSource source, TDestination destination) =>
            mapper.Map(source, destination);
    }
}
