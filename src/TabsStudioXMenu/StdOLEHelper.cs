using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using stdole;

namespace TabsStudioXMenu
{
    internal class StdOLEHelper
    {
        /// <summary>
        /// Returns null when there is no picture or it is not a bitmap; an unusable mask leaves the
        /// picture unmasked.
        /// </summary>
        public static System.Windows.Controls.Image PictureToImage(StdPicture picture, StdPicture mask)
        {
            if (picture == null)
                return null;
            using (Image picture1 = AxHostConverter.PictureFromIPicture(picture))
            {
                if (!(picture1 is Bitmap))
                    return null;
                if (mask == null)
                    return DrawingImageToWPFImage(picture1);
                using (Image mask1 = AxHostConverter.PictureFromIPicture(mask))
                {
                    if (!(mask1 is Bitmap))
                        return DrawingImageToWPFImage(picture1);
                    using (Bitmap masked = ApplyMask(picture1 as Bitmap, mask1 as Bitmap))
                        return DrawingImageToWPFImage(masked);
                }
            }
        }

        public static System.Windows.Controls.Image PictureToImage(StdPicture picture)
        {
            if (picture == null)
                return null;
            // Null when the picture is not a 32-bit uncompressed DIB, so no icon is shown.
            Bitmap bitmap = IPictureDispConverter.ConvertPixelByPixel(picture as IPictureDisp);
            if (bitmap == null)
                return null;
            using (bitmap)
                return DrawingImageToWPFImage(bitmap);
        }
        /// <summary>
        /// Round-trips through PNG so WPF keeps the alpha channel; the stream stays open because
        /// BitmapImage may read it lazily.
        /// </summary>
        private static System.Windows.Controls.Image DrawingImageToWPFImage(Image image)
        {
            MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            BitmapImage dscSource = new BitmapImage();
            dscSource.BeginInit();
            dscSource.StreamSource = stream;
            dscSource.EndInit();
            return new System.Windows.Controls.Image() { Source = dscSource };
        }
        /// <summary>
        /// Copies the picture into a 32-bit ARGB bitmap, then makes transparent every pixel where
        /// the mask is not black.
        /// </summary>
        private static Bitmap ApplyMask(Bitmap picture, Bitmap mask)
        {
            Bitmap bitmap = new Bitmap(picture.Width, picture.Height, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                Rectangle rect = new Rectangle(0, 0, picture.Width, picture.Height);
                graphics.DrawImage(picture, rect);
            }
            // Only the area covered by both images is masked; pixels outside a smaller mask stay
            // opaque.
            for (int index1 = 0; index1 < picture.Width && index1 < mask.Width; ++index1)
            {
                for (int index2 = 0; index2 < picture.Height && index2 < mask.Height; ++index2)
                {
                    Color pixel = mask.GetPixel(index1, index2);
                    if (pixel.R != 0 || pixel.G != 0 || pixel.B != 0)
                        bitmap.SetPixel(index1, index2, Color.FromArgb(0, picture.GetPixel(index1, index2)));
                }
            }
            return bitmap;
        }
    }
}
