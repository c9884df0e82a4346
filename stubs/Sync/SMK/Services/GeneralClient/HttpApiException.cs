// Stand-in for the cloud backup store's client (a server): a refusal of the store.
using System;
using Sync.SMK.FTMCloud.Model;

namespace Sync.SMK.Services.GeneralClient
{
    public class HttpApiException : Exception
    {
        public HttpApiException(Error error)
            : base("The cloud store refused the request: " + error.Code)
        {
            ErrorContent = error;
        }

        public object ErrorContent { get; }
    }
}
