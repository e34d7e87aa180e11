using Braroro.Elvovia.TC.Libs.Abstractions.Config;

namespace Braroro.Elvovia.TC.Libs.Rest.Microsoft.Config
{
    [ConfigSection("RestClient")]
    public class RestClientConfiguration
    {
        /// <summary>
        /// The address that request endpoints are relative to, e.g. "http://127.0.0.1:5790/".
        /// </summary>
        public string BaseAddress { get; set; }
        /// <summary>
        /// The access token that requests needing one send as the "token" parameter.
        /// </summary>
        public string Token { get; set; }
    }
}
