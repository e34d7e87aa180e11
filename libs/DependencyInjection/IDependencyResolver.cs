namespace Braroro.Elvovia.Libs.DependencyInjection
{
    public interface IDependencyResolver
    {
        /// <summary>
        /// Gives null for an interface that nothing registered.
        /// </summary>
        T Resolve<T>();
    }
}
