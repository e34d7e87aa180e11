using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.Abstractions.Config;

namespace Braroro.Elvovia.TC.Libs.DataAccess
{
    public interface IDatabaseUseConfig
    {
        /// <summary>
        /// The data layers in use, e.g. "REST".
        /// </summary>
        IEnumerable<string> Use { get; }

        /// <summary>
        /// The PostgreSQL database of the status map, the topology and the measurements.
        /// </summary>
        string ConnectionString { get; }
    }

    [ConfigSection("Database")]
    public class DatabaseUseConfig : IDatabaseUseConfig
    {
        public IEnumerable<string> Use { get; set; }

        public string ConnectionString { get; set; }
    }

    public interface ICommand<T>
    {
        bool Execute(T value);
    }
}
