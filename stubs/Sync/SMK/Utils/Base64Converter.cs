// Stand-in for the cloud backup store's client (a server): decodes the base64 fields the store sends.
using System;

namespace Sync.SMK.Utils
{
    public static class Base64Converter
    {
        /// <summary>The bytes of a base64 text (an optional "base64:" prefix is skipped); null when empty.</summary>
        public static byte[] ConvertToByteArray(string base64)
        {
            if (string.IsNullOrWhiteSpace(base64))
                return null;
            const string prefix = "base64:";
            if (base64.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                base64 = base64.Substring(prefix.Length);
            return Convert.FromBase64String(base64);
        }
    }
}
