/*
 * Serializes with Newtonsoft.Json default settings. TrySerializeFile writes indented JSON to a
 * file after creating its folder, and turns any exception into a false result.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Braroro.Elvovia.Libs.Serialization
{
    /// <summary>
    /// JSON through Newtonsoft.Json.
    /// </summary>
    public class JsonSerializer : IJsonSerializer
    {
        public string Serialize(object value) => JsonConvert.SerializeObject(value);

        public T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        public bool TrySerializeFile(string path, object value, out Exception exception)
        {
            try
            {
                // A bare file name has no directory part, so it is written to the current
                // directory. A null path gives null here, and WriteAllText then throws, which the
                // catch reports.
                if (!string.IsNullOrWhiteSpace(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }
                File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
                exception = null;
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }
    }
}
