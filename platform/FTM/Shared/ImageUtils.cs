using System;

namespace FTM.Shared
{
    /// <summary>Conversions of stored pictures.</summary>
    public static class ImageUtils
    {
        private const string Base64Prefix = "base64:";

        /// <summary>The picture's bytes as base64 text, with the "base64:" prefix when asked; null for no bytes.</summary>
        public static string GetBase64FromByteArray(byte[] data, bool addPrefix)
        {
            if (data == null || data.Length == 0)
                return null;
            string text = Convert.ToBase64String(data);
            return addPrefix ? Base64Prefix + text : text;
        }
    }
}
