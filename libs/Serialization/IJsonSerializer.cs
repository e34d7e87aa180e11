using System;

namespace Braroro.Elvovia.Libs.Serialization
{
    public interface IJsonSerializer
    {
        string Serialize(object value);

        T Deserialize<T>(string json);

        /// <summary>
        /// Writes value as JSON to path; on failure gives false and the exception.
        /// </summary>
        bool TrySerializeFile(string path, object value, out Exception exception);
    }
}
