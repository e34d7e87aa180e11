/*
 * Builds the HTTP request for inserting one asset's alarms over REST.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft;
using System.Net.Http;

namespace Braroro.Elvovia.TC.Libs.DataLayer.Rest.Alarms
{
    public class AlarmInsert : CommandBase, IInsertCommand
    {
        public AlarmInsert(RestClient restClient)
            : base(restClient)
        { }

        /// <summary>
        /// The asset type and uid form the path, so type trafficlightcontrollers and uid X1 give
        /// trafficlightcontrollers/X1/alarms; the configured token is sent as a parameter and the
        /// serialized alarms as a JSON body.
        /// </summary>
        protected override IRestRequest GetRequest(string assetType, string assetUid, string content)
        {
            var request = client.CreateRequest();
            request.EndPoint = $"{assetType}/{assetUid}/alarms";
            request.Method = HttpMethod.Post;
            request.AddHeaderAccept("application/xml");
            request.AddParameter(new RestParameter("token", client.Configuration.Token));
            request.AddStringContent(content, "application/json");

            return request;
        }
    }
}
