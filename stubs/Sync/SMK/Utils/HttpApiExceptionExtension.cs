// Stand-in for the cloud backup store's client (a server): questions about a refusal of the store.
using Sync.SMK.FTMCloud.Model;
using Sync.SMK.Services.GeneralClient;

namespace Sync.SMK.Utils
{
    public static class HttpApiExceptionExtension
    {
        public static bool HasErrorCode(this HttpApiException exception, Error.CodeEnum code)
        {
            return exception.ErrorContent is Error error && error.Code == code;
        }
    }
}
