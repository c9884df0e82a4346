// Stand-in for the cloud backup store's client (a server): a request the store could not serve.
using System;

namespace Sync.SMK.Services.GeneralClient
{
    public class HttpServiceException : Exception
    {
        public HttpServiceException(string message)
            : base(message)
        {
        }
    }
}
