using Braroro.Elvovia.Libs.DependencyInjection;

namespace Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting
{
    /// <summary>
    /// A service that the chassis runs from start to stop.
    /// </summary>
    public interface IService
    {
        void Start();

        void Stop();
    }

    public static class ServiceHostingExtensions
    {
        public static IDependencyFactory RegisterService<T>(this IDependencyFactory dependencyFactory) where T : IService
        {
            dependencyFactory.RegisterTypeAsSingleton<IService, T>(typeof(T).FullName);
            return dependencyFactory;
        }
    }
}
