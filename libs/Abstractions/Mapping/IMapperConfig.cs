namespace Braroro.Elvovia.TC.Libs.Abstractions.Mapping
{
    /// <summary>
    /// A set of mappings; the resolver joins every registered one into one configuration.
    /// </summary>
    public interface IMapperConfig
    {
    }
}
