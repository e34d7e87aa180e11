using Unity;

namespace Braroro.Elvovia.Libs.DependencyInjection
{
    /// <summary>
    /// Registers and resolves through one Unity container.
    /// </summary>
    public class UnityDependencyFactory : IDependencyFactory, IDependencyResolver
    {
        private readonly IUnityContainer container = new UnityContainer();

        public void RegisterType<TFrom, TTo>() where TTo : TFrom
        {
            container.RegisterType<TFrom, TTo>();
        }

        public void RegisterType<TFrom, TTo>(string name) where TTo : TFrom
        {
            container.RegisterType<TFrom, TTo>(name);
        }

        public void RegisterTypeAsSingleton<TFrom, TTo>(string name) where TTo : TFrom
        {
            container.RegisterSingleton<TFrom, TTo>(name);
        }

        public void RegisterInstance<T>(T instance)
        {
            container.RegisterInstance(instance);
        }

        public T Resolve<T>()
        {
            // Generic interfaces such as IEnumerable<T> are left to Unity, which builds them.
            if (typeof(T).IsInterface && !typeof(T).IsGenericType && !container.IsRegistered<T>())
            {
                return default;
            }
            return container.Resolve<T>();
        }
    }
}
