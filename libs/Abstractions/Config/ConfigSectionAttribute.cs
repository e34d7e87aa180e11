using System;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Config
{
    /// <summary>
    /// Names the section of appsettings.json that a config class binds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigSectionAttribute : Attribute
    {
        public ConfigSectionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
