/*
 * Runs a REST call synchronously. A subclass builds the request from asset type, uid and content,
 * and Execute sends it through the shared RestClient and reports only whether the status code was
 * a success.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;

namespace Braroro.Elvovia.TC.Libs.Rest.Microsoft
{
    /// <summary>
    /// A command that sends the request GetRequest builds.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        protected readonly RestClient client;

        protected CommandBase(RestClient client)
        {
            this.client = client;
        }

        protected abstract IRestRequest GetRequest(string assetType, string assetUid, string content);

        public bool Execute(string assetType, string assetUid, string content)
        {
            // Blocking on Result wraps any failure of the send in an AggregateException rather
            // than returning false.
            using var response = client.SendAsync(GetRequest(assetType, assetUid, content)).Result;
            return response.IsSuccessStatusCode;
        }
    }
}
