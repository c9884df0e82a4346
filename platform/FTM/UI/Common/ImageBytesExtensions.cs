/*
 * Turns stored image bytes into a frozen WPF bitmap that is decoded in full when it is built.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace FTM.UI.Common
{
    /// <summary>Shows the stored image bytes (thumbnails) in WPF.</summary>
    public static class ImageBytesExtensions
    {
        public static BitmapSource ToBitmapSource(this byte[] bytes)
        {
            var image = new BitmapImage();
            image.BeginInit();
            // OnLoad decodes the whole stream during EndInit rather than on later use.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(bytes);
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
