using System;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Mapping
{
    public interface IMapperResolver
    {
        T Map<T>(object source);

        TDestination Map<TSource, TDestination>(TSource source, TDestination destination);
    }

    public static class IMapperResolverExtensions
    {
        /// <summary>
        /// Maps source onto destination, then runs afterMap on both.
        /// </summary>
        public static TDestination Map<TSource, TDestination>(this IMapperResolver resolver, TSource source, TDestination destination, Action<TSource, TDestination> afterMap)
        {
            var result = resolver.Map(source, destination);
            afterMap(source, result);
            return result;
        }
    }
}
