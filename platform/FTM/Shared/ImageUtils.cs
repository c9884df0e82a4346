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

        /// <summary>
        /// The picture fitted to a frame of the size; null for no picture. A picture cropped by hand is
        /// shown whole; else it is cropped to fill the frame when Settings.CropImages is on.
        /// </summary>
        public static System.Drawing.Image AutoOrManualCropImage(System.Drawing.Image image, System.Drawing.Size size, bool manualCrop)
        {
            if (image == null || size.Width <= 0 || size.Height <= 0)
                return null;
            return Controls.ImageProcessing.ImageScaler.Scale(image, size, !manualCrop && Settings.Default.CropImages);
        }
    }
}
