using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text;

namespace ToolkitLib
{
    public static class GraphicsToolkit
    {
        public static void CopyTo(Bitmap bitmap, Graphics g)
        {
            CopyTo(bitmap, Point.Empty, g, new Rectangle(Point.Empty, bitmap.Size));
        }

        public static void CopyTo(Bitmap bitmap, Point point, Graphics g, Rectangle rect)
        {
            using (Graphics memoryGraphics = Graphics.FromImage(bitmap))
            {
                IntPtr dc1 = memoryGraphics.GetHdc();
                IntPtr dc2 = g.GetHdc();
                IntPtr bmp = bitmap.GetHbitmap();
                IntPtr hOld = WinAPI.SelectObject(dc1, bmp);
                WinAPI.BitBlt(dc2, rect.X, rect.Y, rect.Width, rect.Height, dc1, point.X, point.Y, WinAPI.TernaryRasterOperations.SRCCOPY);
                WinAPI.SelectObject(dc1, hOld);
                WinAPI.DeleteObject(bmp);
                g.ReleaseHdc(dc2);
                memoryGraphics.ReleaseHdc(dc1);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        public static Bitmap CreateBitmapFromGraphics(Graphics graphicsSource, int x, int y, int width, int height)
        {
            IntPtr dc1 = graphicsSource.GetHdc();
            IntPtr dc2 = WinAPI.CreateCompatibleDC(dc1);
            IntPtr dibmap = WinAPI.CreateCompatibleBitmap(dc1, width, height);
            WinAPI.SelectObject(dc2, dibmap);
            WinAPI.BitBlt(dc2, 0, 0, width, height, dc1, x, y, WinAPI.TernaryRasterOperations.SRCCOPY);
            Bitmap bmp = System.Drawing.Image.FromHbitmap(dibmap);

            WinAPI.DeleteDC(dc2);
            WinAPI.DeleteObject(dibmap);
            graphicsSource.ReleaseHdc(dc1);
            return bmp;
        }

        public static void Transform(this GraphicsPath path, Func<PointF, PointF> func, bool accuracy)
        {
            if (accuracy) path.Flatten();
            PathData pd = path.PathData;
            for (int t = 0; t < pd.Points.Length; t++)
            {
                pd.Points[t] = func.Invoke(pd.Points[t]);
            }
            path.Reset();
            path.AddPath(new GraphicsPath(pd.Points, pd.Types), false);
        }
        public static void Transform(this GraphicsPath path, Func<PointF, PointF> func)
        {
            Transform(path, func, false);
        }
        public static PointF GetMinPoint(this GraphicsPath path)
        {
            var p = path.PathPoints[0];
            for (int n = 1; n < path.PathPoints.Length; n++)
            {
                if (path.PathPoints[n].X < p.X) p.X = path.PathPoints[n].X;
                if (path.PathPoints[n].Y < p.Y) p.Y = path.PathPoints[n].Y;
            }
            return p;
        }

        public static void TransformPath(GraphicsPath path, Func<PointF, PointF> func, bool accuracy)
        {
            Transform(path, func, accuracy);
        }
        public static void TransformPath(GraphicsPath path, Func<PointF, PointF> func)
        {
            TransformPath(path, func, false);
        }

        public static Bitmap GetSnapshot()
        {
            Size size = Size.Empty;
            IntPtr hDesk = WinAPI.GetDC(WinAPI.GetDesktopWindow());           
            IntPtr hMemDc = WinAPI.CreateCompatibleDC(hDesk);
            size.Width = WinAPI.GetSystemMetrics(0);
            size.Height = WinAPI.GetSystemMetrics(1);

            IntPtr hbitmap = WinAPI.CreateCompatibleBitmap(hDesk, size.Width, size.Height);
            Bitmap snapshot = null;
            if (hbitmap != IntPtr.Zero)
            {
                IntPtr hOld = WinAPI.SelectObject(hMemDc, hbitmap);
                WinAPI.BitBlt(hMemDc, 0, 0, size.Width, size.Height, hDesk, 0, 0, WinAPI.TernaryRasterOperations.SRCCOPY);
                WinAPI.SelectObject(hMemDc, hOld);
                snapshot = System.Drawing.Image.FromHbitmap(hbitmap);
                WinAPI.DeleteObject(hbitmap);
            }
            WinAPI.DeleteDC(hMemDc);
            WinAPI.ReleaseDC(WinAPI.GetDesktopWindow(), hDesk);

            return snapshot;
        }
        public static Region RegionFromBitmap(Bitmap bitmap, Color transparentColor)
        {
            Region rgn = new Region(Rectangle.Empty);
            for (int xi = 0; xi < bitmap.Width; xi++)
            {
                for (int yi = 0; yi < bitmap.Height; yi++)
                {
                    if (bitmap.GetPixel(xi, yi).ToArgb() != transparentColor.ToArgb())
                    {
                        int y0 = yi;
                        do
                        {
                            if (++yi >= bitmap.Height) break;
                        } while (bitmap.GetPixel(xi, yi).ToArgb() != transparentColor.ToArgb());
                        rgn.Union(Rectangle.FromLTRB(xi, y0, xi + 1, yi));
                    }
                }
            }
            return rgn;
        }
        public static string GetMetadata(Image image)
        {
            string s = String.Empty;
            foreach (PropertyItem propItem in image.PropertyItems)
            {
                int id = propItem.Id;
                short type = propItem.Type;
                int len = propItem.Len;
                byte[] value = propItem.Value;
                s += "ID: " + id;
                switch (id)
                {
                    case 0x010F: s += "(Производитель оборудования)";
                        break;
                    case 0x0110: s += "(Модель оборудования)";
                        break;
                    case 0x0320: s += "(Название изображения)";
                        break;
                    case 0x9003: s += "(ExifDTOriginal)";
                        break;
                    case 33434: s += "(Exif — время выдержки)"; break;
                    case 20624: s += "(Таблица светимости)"; break;
                    case 20625: s += "(Таблица хроматических данных)"; break;
                }
                s += System.Environment.NewLine;
                s += "Type: " + type;
                switch (type)
                {
                    case 1: s += "(Элемент Byte)"; break;
                    case 2: s += "(Массив объектов Byte в кодировке ASCII)"; break;
                    case 3: s += "(16-разрядное целое число)"; break;
                    case 4: s += "(32-разрядное целое число)"; break;
                    case 5: s += "(Массив из двух объектов Byte, представляющих рациональное число)"; break;
                    case 6: s += "(Не используется)"; break;
                    case 7: s += "(Не определено)"; break;
                    case 8: s += "(Не используется)"; break;
                    case 9: s += "(SLong)"; break;
                    case 10: s += "(SRational)"; break;
                }
                s += System.Environment.NewLine;
                s += "Length: " + len + " bytes";
                s += System.Environment.NewLine;
                s += "Value: " + new System.Text.ASCIIEncoding().GetString(value);
                s += System.Environment.NewLine;
                
            }
            return s;
        }
        public static Image SetImageOpacity(Image imgPic, float imgOpac)
        {
            Bitmap bmpPic = new Bitmap(imgPic.Width, imgPic.Height);
            using (Graphics gfxPic = Graphics.FromImage(bmpPic))
            {
                ColorMatrix cmxPic = new ColorMatrix();
                cmxPic.Matrix33 = imgOpac;
                using (ImageAttributes iaPic = new ImageAttributes())
                {
                    iaPic.SetColorMatrix(cmxPic, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                    gfxPic.DrawImage(imgPic, new Rectangle(0, 0, bmpPic.Width, bmpPic.Height), 0, 0, imgPic.Width, imgPic.Height, GraphicsUnit.Pixel, iaPic);
                }
            }
            return bmpPic;
        }
        /// <summary>
        //Find the encoder that matches the submitted MIME-Type
        /// </summary>
        public static ImageCodecInfo GetImageCodecInfo(string encoder)
        {
            var icis = ImageCodecInfo.GetImageEncoders();
            foreach (var ici in icis)
                if (ici.MimeType.Equals(encoder, StringComparison.InvariantCultureIgnoreCase))
                    return ici;
            return null;
        }
        public static byte[] GetBuffer(Metafile metafile)
        {
            int handle = metafile.GetHenhmetafile().ToInt32();

            int bufferSize = WinAPI.GetEnhMetaFileBits(handle, 0, null);

            byte[] buffer = new byte[bufferSize];
            if (WinAPI.GetEnhMetaFileBits(handle, bufferSize, buffer) <= 0) return null;
            else return buffer;
        }
        public static unsafe bool CompareBitmaps(Bitmap bmp1, Bitmap bmp2)
        {
            if (bmp1.Width != bmp2.Width || bmp1.Height != bmp2.Height) return false;
            ImageLockMode lockMode = ImageLockMode.ReadOnly;
            var rect = new Rectangle(0, 0, bmp1.Width, bmp1.Height);
            BitmapData bd1 = bmp1.LockBits(rect, lockMode, PixelFormat.Format32bppArgb);
            BitmapData bd2 = bmp2.LockBits(rect, lockMode, PixelFormat.Format32bppArgb);
            try
            {
                var pInt1 = (byte*)bd1.Scan0;
                var pInt2 = (byte*)bd2.Scan0;
                for (int i = 0; i < rect.Height * bd1.Stride; i++)
                {
                    if (*pInt1 != *pInt2) return false;
                    pInt1++;
                    pInt2++;
                }
            }
            finally
            {
                bmp1.UnlockBits(bd1);
                bmp2.UnlockBits(bd2);
            }
            return true;
        }
    }
}
