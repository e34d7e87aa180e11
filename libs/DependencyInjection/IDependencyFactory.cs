namespace Braroro.Elvovia.Libs.DependencyInjection
{
    /// <summary>
    /// Registers the types that make up a program.
    /// </summary>
    public interface IDependencyFactory
    {
        void RegisterType<TFrom, TTo>() where TTo : TFrom;

        void RegisterType<TFrom, TTo>(string name) where TTo : TFrom;

        /// <summary>
        /// One instance is built on first use and kept; a null name is the default registration.
        /// </summary>
        void RegisterTypeAsSingleton<TFrom, TTo>(string name) where TTo : TFrom;

        void RegisterInstance<T>(T instance);
    }
}
