/*
 * Sends requests through one static HttpClient. The caller gets a request from CreateRequest and
 * fills in its endpoint, method, Accept types, query parameters and content. SendAsync then turns
 * that request into an HttpRequestMessage against the configured base address. Get is a blocking
 * JSON shortcut built on the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft.Config;

namespace Braroro.Elvovia.TC.Libs.Rest.Microsoft
{
    /// <summary>
    /// Sends requests relative to the configured base address through HttpClient.
    /// </summary>
    public class RestClient
    {
        /// <summary>
        /// Static, so every RestClient instance shares one HttpClient and its connections.
        /// </summary>
        private static readonly HttpClient http = new HttpClient();
        private readonly RestClientConfiguration configuration;

        public RestClient(RestClientConfiguration configuration)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public RestClientConfiguration Configuration => configuration;

        public IRestRequest CreateRequest() => new RestRequest();

        public async Task<HttpResponseMessage> SendAsync(IRestRequest request)
        {
            // Only requests made by CreateRequest can be sent; any other IRestRequest fails this
            // cast with an InvalidCastException.
            var rest = (RestRequest)request;
            var query = string.Join("&", rest.Parameters.Select(p => $"{Uri.EscapeDataString(p.Name)}={Uri.EscapeDataString(p.Value)}"));
            var uri = new Uri(new Uri(configuration.BaseAddress), rest.EndPoint + (query.Length > 0 ? "?" + query : ""));
            // Disposing the message after the send also disposes its Content, so a request with
            // string content can be sent only once.
            using var message = new HttpRequestMessage(rest.Method, uri) { Content = rest.Content };
            rest.Accept.ForEach(a => message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(a)));
            return await http.SendAsync(message);
        }

        /// <summary>
        /// GETs endPoint as JSON; throws unless the answer is a success.
        /// </summary>
        public string Get(string endPoint)
        {
            var request = CreateRequest();
            request.EndPoint = endPoint;
            request.AddHeaderAccept("application/json");
            using var response = SendAsync(request).Result;
            // EnsureSuccessStatusCode throws HttpRequestException on a non-success status, and the
            // blocking Result calls wrap send failures in an AggregateException.
            return response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
        }

        private class RestRequest : IRestRequest
        {
            public string EndPoint { get; set; }
            public HttpMethod Method { get; set; } = HttpMethod.Get;
            public List<string> Accept { get; } = new List<string>();
            public List<RestParameter> Parameters { get; } = new List<RestParameter>();
            public HttpContent Content { get; private set; }

            public void AddHeaderAccept(string mediaType) => Accept.Add(mediaType);

            public void AddParameter(RestParameter parameter) => Parameters.Add(parameter);

            public void AddStringContent(string content, string mediaType) =>
                Content = new StringContent(content, Encoding.UTF8, mediaType);
        }
    }
}
