using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FTM.Shared.Controls.ImageProcessing
{
    /// <summary>Fits pictures to the frames they are shown in.</summary>
    public static class ImageScaler
    {
        /// <summary>
        /// A new picture of the image scaled to the box: with fill, scaled to cover the box and cut to
        /// it (a tall picture keeps its top, where the face is; a wide one its middle); without, scaled
        /// to fit inside the box whole.
        /// </summary>
        public static Bitmap Scale(Image image, Size box, bool fill)
        {
            float scaleX = (float)box.Width / image.Width, scaleY = (float)box.Height / image.Height;
            float scale = fill ? Math.Max(scaleX, scaleY) : Math.Min(scaleX, scaleY);
            var scaled = new Size(Math.Max(1, (int)Math.Round(image.Width * scale)), Math.Max(1, (int)Math.Round(image.Height * scale)));

            var result = new Bitmap(fill ? box.Width : scaled.Width, fill ? box.Height : scaled.Height);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                int top = image.Height > image.Width ? 0 : (result.Height - scaled.Height) / 2;
                graphics.DrawImage(image, new Rectangle((result.Width - scaled.Width) / 2, top, scaled.Width, scaled.Height));
            }

            return result;
        }
    }
}
