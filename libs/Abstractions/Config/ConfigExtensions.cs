using System;
using System.IO;
using System.Reflection;
using Braroro.Elvovia.Libs.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Config
{
    public static class ConfigExtensions
    {
        /// <summary>
        /// Registers as I the section of the program's appsettings.json that T's
        /// <see cref="ConfigSectionAttribute"/> names; a missing section gives a new T.
        /// </summary>
        public static IDependencyFactory RegisterConfig<I, T>(this IDependencyFactory dependencyFactory) where T : I, new()
        {
            var name = typeof(T).GetCustomAttribute<ConfigSectionAttribute>().Name;
            var path = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
            var section = JObject.Parse(File.ReadAllText(path))[name];
            dependencyFactory.RegisterInstance<I>(section == null ? new T() : section.ToObject<T>());
            return dependencyFactory;
        }
    }
}
