// Stand-in for the cloud backup store's client (a server): questions about a refusal of the store.
using System;
using System.Linq;
using System.Net;
using Sync.SMK.FTMCloud.Model;
using Sync.SMK.Services.GeneralClient;

namespace Sync.SMK.Utils
{
    public static class HttpApiExceptionExtension
    {
        public static bool HasErrorCode(this Exception exception, Error.CodeEnum code)
        {
            return exception is HttpApiException http && http.ErrorContent is Error error && error.Code == code;
        }

        /// <summary>The code is that of the exception or of one inside it.</summary>
        public static bool HasErrorCodeRecursive(this Exception exception, Error.CodeEnum code)
        {
            return Flatten(exception).Any(e => e.HasErrorCode(code));
        }

        /// <summary>A T is the exception or one inside it (inner or aggregated).</summary>
        public static bool Contains<T>(this Exception exception) where T : Exception
        {
            return Flatten(exception).OfType<T>().Any();
        }

        /// <summary>The request was wrong (4xx): the store will refuse it again.</summary>
        public static bool IsClientError(this HttpApiException exception)
        {
            return (int)exception.StatusCode >= 400 && (int)exception.StatusCode < 500;
        }

        public static bool IsServerUnavailableError(this HttpApiException exception)
        {
            return exception.StatusCode == HttpStatusCode.ServiceUnavailable;
        }

        /// <summary>The store is down for maintenance or out of service.</summary>
        public static bool IsServerUnavailableFromException(this HttpApiException exception)
        {
            return exception.IsServerUnavailableError() || exception.HasErrorCode(Error.CodeEnum.SMK_OPERATION_POSTPONED_DUE_TO_SERVER_MAINTENANCE_EXCEPTION);
        }

        /// <summary>The store no longer serves this version of the program.</summary>
        public static bool IsClientOutOfDateError(this HttpApiException exception)
        {
            return exception.StatusCode == HttpStatusCode.UpgradeRequired;
        }

        /// <summary>The store's database failed on the job (inside the exception or one within it).</summary>
        public static bool HasSequelizeError(this Exception exception)
        {
            return exception.HasErrorCodeRecursive(Error.CodeEnum.SEQUELIZE_DATABASE_ERROR);
        }

        public static bool TryGetJobId(this Exception exception, out string jobId)
        {
            jobId = Flatten(exception).OfType<HttpApiException>().Select(e => e.ErrorContent?.JobId).FirstOrDefault(id => !string.IsNullOrEmpty(id));
            return jobId != null;
        }

        private static System.Collections.Generic.IEnumerable<Exception> Flatten(Exception exception)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                yield return e;
                if (e is AggregateException aggregate)
                    foreach (var inner in aggregate.InnerExceptions.SelectMany(Flatten))
                        yield return inner;
            }
        }
    }
}
