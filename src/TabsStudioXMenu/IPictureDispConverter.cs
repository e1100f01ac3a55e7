/*
 * Turns an OLE picture whose handle is a 32-bit uncompressed DIB section into an ARGB Bitmap by
 * reading its pixel memory directly. GetObject fills a DIBSECTION from the picture handle, and the
 * header inside it decides whether the conversion runs at all. Any other format gives null. The
 * struct declarations give the native layouts that the conversion reads through.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Drawing;
using stdole;

namespace TabsStudioXMenu
{
    internal class IPictureDispConverter
    {
        // Importing necessary libraries: IPictureDisp (GDI) to Bitmap conversion
        [DllImport("gdi32.dll", EntryPoint = "GdiAlphaBlend")]
        public static extern bool AlphaBlend(IntPtr hdcDest, int nXOriginDest, int nYOriginDest, int nWidthDest, int nHeightDest, IntPtr hdcSrc, int nXOriginSrc, int nYOriginSrc, int nWidthSrc, int nHeightSrc, BLENDFUNCTION blendFunction);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdiplus.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern int GdipCreateBitmapFromHBITMAP(IntPtr hbitmap, IntPtr hpalette, out IntPtr bitmap);

        [DllImport("gdi32.dll", EntryPoint = "GetObject")]
        public static extern int GetObjectDIBSection(IntPtr hObject, int nCount, ref DIBSECTION lpObject);
        //End of GDI importation

        #region Structures
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;

            public BLENDFUNCTION(byte op, byte flags, byte alpha, byte format)
            {
                BlendOp = op;
                BlendFlags = flags;
                SourceConstantAlpha = alpha;
                AlphaFormat = format;
            }
        }
        /// <summary>
        /// GetObject fills this when the handle is a DIB section; dsBm.bmBits then points at the
        /// pixel bits the conversion loop reads.
        /// </summary>
        public struct DIBSECTION
        {
            public BITMAP dsBm;
            public BITMAPINFOHEADER dsBmih;
            public int dsBitField1;
            public int dsBitField2;
            public int dsBitField3;
            public IntPtr dshSection;
            public int dsOffset;
        }
        public struct BITMAP
        {
            public int bmType;
            public int bmWidth;
            public int bmHeight;
            public int bmWidthBytes;
            public short bmPlanes;
            public short bmBitsPixel;
            public IntPtr bmBits;
        }
        public struct BITMAPINFOHEADER
        {
            public int biSize;
            public int biWidth;
            public int biHeight;
            public short biPlanes;
            public short biBitCount;
            public int biCompression;
            public int biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public int biClrUsed;
            /// <summary>
            /// Field order and widths mirror the native header.
            /// </summary>
            public int biClrImportant;
        }
        /// <summary>
        /// Byte order blue, green, red, reserved matches one 32-bit pixel in memory; the conversion
        /// treats the reserved byte as alpha.
        /// </summary>
        public struct RGBQUAD
        {
            public byte rgbBlue;
            public byte rgbGreen;
            public byte rgbRed;
            public byte rgbReserved;
        }
        #endregion
        #region Constants
        public const byte AC_SRC_OVER = 0x0;
        public const byte AC_SRC_ALPHA = 0x1;
        /// <summary>
        /// Compared against biCompression to accept only uncompressed pixel data.
        /// </summary>
        public const byte BI_RGB = 0x0;
        #endregion
        #region Conversions
        public static Bitmap ConvertPixelByPixel(IPictureDisp ipd)
        {
            DIBSECTION dib = new DIBSECTION();
            // The struct's marshalled size tells GetObject how much to fill; the returned count is
            // not checked, and only the format test below decides whether the data is used.
            GetObjectDIBSection((IntPtr)ipd.Handle, Marshal.SizeOf(dib), ref dib);
            // A 24-bit or palette-based picture fails this test and yields null, which
            // StdOLEHelper turns into no icon.
            if (dib.dsBmih.biBitCount == 32 && dib.dsBmih.biCompression == BI_RGB)
            {
                int width = dib.dsBm.bmWidth;
                int height = dib.dsBm.bmHeight;
                Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                unsafe
                {
                    RGBQUAD* ptr = (RGBQUAD*)(void*)dib.dsBm.bmBits;
                    for (int x = 0; x < dib.dsBmih.biWidth; x++)
                    {
                        for (int y = 0; y < dib.dsBmih.biHeight; y++)
                        {
                            // At 32 bits each row is already four-byte aligned, so rows are packed
                            // with no padding. For a 16 by 16 icon, pixel (3, 2) is element 2 * 16
                            // + 3 = 35 and lands at row 16 - 1 - 2 = 13.
                            int i = y * dib.dsBmih.biWidth + x;
                            // Pixels with zero alpha are skipped and stay transparent in the new
                            // bitmap, which starts fully transparent. Rows of a DIB with positive
                            // height run bottom-up, so row y is drawn at height - 1 - y.
                            if (ptr[i].rgbReserved != 0)
                                bmp.SetPixel(x, height - 1 - y, Color.FromArgb(ptr[i].rgbReserved, ptr[i].rgbRed,ptr[i].rgbGreen,ptr[i].rgbBlue));
                        }
                    }
                }
                // The caller owns the returned bitmap and must dispose it; StdOLEHelper does so
                // through using.
                return bmp;
            }
            return null;
        }
        #endregion
    }
}
