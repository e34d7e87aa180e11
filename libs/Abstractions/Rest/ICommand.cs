using System.Net.Http;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Rest
{
    public interface ICommand
    {
        /// <summary>
        /// Sends content for one asset; true when the server answered with success.
        /// </summary>
        bool Execute(string assetType, string assetUid, string content);
    }

    public interface IInsertCommand : ICommand
    {
    }

    public interface IRestRequest
    {
        string EndPoint { get; set; }

        HttpMethod Method { get; set; }

        void AddHeaderAccept(string mediaType);

        void AddParameter(RestParameter parameter);

        void AddStringContent(string content, string mediaType);
    }
}
