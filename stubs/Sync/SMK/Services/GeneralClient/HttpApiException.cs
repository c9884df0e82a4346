// Stand-in for the cloud backup store's client (a server): a refusal of the store.
using System;
using System.Net;
using Sync.SMK.FTMCloud.Model;

namespace Sync.SMK.Services.GeneralClient
{
    public class HttpApiException : Exception
    {
        public HttpApiException(Error error, HttpStatusCode statusCode = HttpStatusCode.BadRequest)
            : base("The cloud store refused the request: " + error.Code)
        {
            ErrorContent = error;
            StatusCode = statusCode;
        }

        public Error ErrorContent { get; }

        public HttpStatusCode StatusCode { get; }

        public int ErrorCode => (int)StatusCode;
    }
}
