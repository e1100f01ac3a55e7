/*
 * Turns command-bar button pictures into WPF Image controls by one of two routes. With a mask, the
 * picture goes through AxHost and a colour mask is applied. Without one, the picture is read pixel
 * by pixel from its DIB, keeping alpha. Either way the result is encoded as PNG into memory and
 * loaded as a BitmapImage.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using stdole;

namespace TabsStudioXMenu
{
    internal class StdOLEHelper
    {
        public static System.Windows.Controls.Image PictureToImage(StdPicture picture, StdPicture mask)
        {
            // Gives null when the picture is missing or not a bitmap; a missing or non-bitmap mask
            // leaves the picture unmasked.
            if (picture == null)
                return null;
            using (Image pictureImage = AxHostConverter.PictureFromIPicture(picture))
            {
                if (!(pictureImage is Bitmap))
                    return null;
                if (mask == null)
                    return DrawingImageToWPFImage(pictureImage);
                using (Image maskImage = AxHostConverter.PictureFromIPicture(mask))
                {
                    if (!(maskImage is Bitmap))
                        return DrawingImageToWPFImage(pictureImage);
                    // Disposing the masked bitmap afterwards is fine because its pixels are
                    // already encoded into the stream.
                    using (Bitmap masked = ApplyMask(pictureImage as Bitmap, maskImage as Bitmap))
                        return DrawingImageToWPFImage(masked);
                }
            }
        }

        public static System.Windows.Controls.Image PictureToImage(StdPicture picture)
        {
            if (picture == null)
                return null;
            Bitmap bitmap = IPictureDispConverter.ConvertPixelByPixel(picture as IPictureDisp);
            if (bitmap == null)
                return null;
            using (bitmap)
                return DrawingImageToWPFImage(bitmap);
        }
        private static System.Windows.Controls.Image DrawingImageToWPFImage(Image image)
        {
            // The stream stays open because it becomes the BitmapImage's source; PNG is used since
            // it keeps the alpha channel.
            MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = stream;
            bitmapImage.EndInit();
            return new System.Windows.Controls.Image() { Source = bitmapImage };
        }
        private static Bitmap ApplyMask(Bitmap picture, Bitmap mask)
        {
            // The picture is redrawn into a 32bpp ARGB copy so single pixels can be made
            // transparent.
            Bitmap bitmap = new Bitmap(picture.Width, picture.Height, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                Rectangle rect = new Rectangle(0, 0, picture.Width, picture.Height);
                graphics.DrawImage(picture, rect);
            }
            // Bounded by the smaller of the two sizes; picture pixels outside the mask stay
            // opaque.
            for (int x = 0; x < picture.Width && x < mask.Width; ++x)
            {
                for (int y = 0; y < picture.Height && y < mask.Height; ++y)
                {
                    Color pixel = mask.GetPixel(x, y);
                    // Any non-black mask pixel clears the matching pixel: mask (255,255,255) gives
                    // alpha 0, while (0,0,0) leaves the picture pixel as drawn.
                    if (pixel.R != 0 || pixel.G != 0 || pixel.B != 0)
                        bitmap.SetPixel(x, y, Color.FromArgb(0, picture.GetPixel(x, y)));
                }
            }
            return bitmap;
        }
    }
}
