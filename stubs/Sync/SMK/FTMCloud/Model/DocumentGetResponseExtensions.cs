// Stand-in for the cloud backup store's client (a server): a document's dates seen from this machine's clock.
using System;

namespace Sync.SMK.FTMCloud.Model
{
    public static class DocumentGetResponseExtensions
    {
        /// <summary>The creation date in UTC, never later than the client's now.</summary>
        public static DateTime GetCreateDateRelativeToClientTime(this DocumentGetResponse doc, DateTime clientUtcNow)
        {
            return RelativeToClient(doc.CreateDate, clientUtcNow);
        }

        /// <summary>The last backup date in UTC, never later than the client's now.</summary>
        public static DateTime GetModifyDateRelativeToClientTime(this DocumentGetResponse doc, DateTime clientUtcNow)
        {
            return RelativeToClient(doc.ModifyDate, clientUtcNow);
        }

        static DateTime RelativeToClient(DateTime serverDate, DateTime clientUtcNow)
        {
            var utc = serverDate.Kind == DateTimeKind.Local ? serverDate.ToUniversalTime() : DateTime.SpecifyKind(serverDate, DateTimeKind.Utc);
            return utc > clientUtcNow ? clientUtcNow : utc;
        }
    }
}
