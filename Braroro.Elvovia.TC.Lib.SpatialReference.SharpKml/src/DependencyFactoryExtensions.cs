/*
 * Registers HelperKml as the IHelperKml implementation in a dependency factory and returns that
 * same factory, so registration calls can be chained.
 */
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;

namespace Braroro.Elvovia.TC.Lib.SpatialReference.SharpKml;

public static class DependencyFactoryExtensions
{
    public static IDependencyFactory UseSpatialReferenceSharpKml(this IDependencyFactory dependencyFactory)
    {
        dependencyFactory.RegisterType<IHelperKml, HelperKml>();

        return dependencyFactory;
    }
}
