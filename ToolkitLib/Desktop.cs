using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ToolkitLib
{
    public sealed class Desktop
    {
        private static string currentWallpaperFrame = string.Empty;
        private const int SPI_SETDESKWALLPAPER = 20; private const int SPIF_UPDATEINIFILE = 0x01; private const int SPIF_SENDWININICHANGE = 0x02;
                
        public static void ClearWallpaper()
        { WinAPI.SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, "", SPIF_SENDWININICHANGE | SPIF_UPDATEINIFILE); }

        public static void SetDesktopBackground(Image img, DesktopBackgroundStyle style, Color backgroundColor, bool multiScreen)
        {
            if (img == null) { ClearWallpaper(); return; }
            // We need to switch the 'frame' of the background so that TWM knows it has changed,
            // otherwise it doesn't bother to update the look.
            string filename;
            string fileextension = ".bmp";
            if (currentWallpaperFrame == "desktop-wallpaper-frame1" + fileextension)
            {
                // save the new background as file 2.
                filename = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                    "desktop-wallpaper-frame2" + fileextension);

                currentWallpaperFrame = "desktop-wallpaper-frame2" + fileextension;
            }
            else
            {
                // save the new background as file 1.
                filename = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                    "desktop-wallpaper-frame1" + fileextension);

                currentWallpaperFrame = "desktop-wallpaper-frame1" + fileextension;
            }

            // First create a new background bitmap to use for the wallpaper.
            // Fill the background with a 'bg color'
            // Resize the image if, 'fit to size' chek box is ticked.
            // Draw the image in the center of the bitmap.       
            Bitmap bmp = null;

            if ((style == DesktopBackgroundStyle.Fit) || (style == DesktopBackgroundStyle.Center))
            {

                bmp = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
                int actualHeight = -1;
                if (Screen.AllScreens.Length > 1)
                {
                    if (multiScreen)
                    {
                        var s1 = Screen.PrimaryScreen;
                        var s2 = Screen.AllScreens[1];

                        actualHeight = s1.Bounds.Height;
                        if (s2.Bounds.Height > s1.Bounds.Height) actualHeight = s2.Bounds.Height;
                        bmp = new Bitmap(s1.Bounds.Width + s2.Bounds.Width, actualHeight);
                    }
                }

                Graphics grp = Graphics.FromImage(bmp);
                try
                {
                    grp.FillRectangle(new SolidBrush(backgroundColor), new Rectangle(0, 0, bmp.Width, bmp.Height));

                    // Fit to screen.
                    // No cropping implemented.
                    // It the picture size is > screen, only the center part will be displayed.
                    if (style == DesktopBackgroundStyle.Fit)
                    {
                        // Do nice stuff to the image.
                        grp.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        grp.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                        // Scale the image to fit to current resolution.
                        int objectWidth = img.Width;
                        int objectHeight = img.Height;

                        int screenWidth = Screen.PrimaryScreen.Bounds.Width;
                        int screenHeight = Screen.PrimaryScreen.Bounds.Height;

                        int newHeight = objectHeight;
                        int newWidth = objectWidth;

                        decimal scaleFactor = 0;
                        decimal scaleHeight = System.Convert.ToDecimal(objectHeight - screenHeight) / System.Convert.ToDecimal(objectHeight);
                        decimal scaleWidth = System.Convert.ToDecimal(objectWidth - screenWidth) / System.Convert.ToDecimal(objectWidth);

                        scaleFactor = scaleWidth > scaleHeight ? scaleWidth : scaleHeight;
                        newHeight = System.Convert.ToInt32(System.Convert.ToDecimal(objectHeight) - (System.Convert.ToDecimal(objectHeight) * scaleFactor));
                        newWidth = System.Convert.ToInt32(System.Convert.ToDecimal(objectWidth) - (System.Convert.ToDecimal(objectWidth) * scaleFactor));
                        Point rectPoint = new Point((screenWidth - newWidth) / 2, (screenHeight - newHeight) / 2);

                        grp.CompositingQuality = CompositingQuality.HighQuality;
                        grp.DrawImage(img, new Rectangle(rectPoint, new System.Drawing.Size(newWidth, newHeight)));
                    }
                    else
                    {
                        grp.DrawImage(
                            img,
                            (Screen.PrimaryScreen.Bounds.Width - img.Width) / 2,
                            (Screen.PrimaryScreen.Bounds.Height - img.Height) / 2
                            );
                    }
                }
                finally
                {
                    if (grp != null) grp.Dispose();
                }
            }
            else
            {
                bmp = new Bitmap(img.Width, img.Height);

                Graphics grp = Graphics.FromImage(bmp);
                try { grp.DrawImage(img, Point.Empty); } finally { if (grp != null) grp.Dispose(); }

            }
            if (bmp != null) bmp.Save(filename, System.Drawing.Imaging.ImageFormat.Bmp);

            // Change the desktop background via the user preferences.

            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true);
            {
                switch (style)
                {
                    case DesktopBackgroundStyle.Stretch:
                        key.SetValue(@"WallpaperStyle", "2");
                        key.SetValue(@"TileWallpaper", "0");
                        break;
                    case DesktopBackgroundStyle.Center:
                        key.SetValue(@"WallpaperStyle", "1");
                        key.SetValue(@"TileWallpaper", "0");
                        break;
                    case DesktopBackgroundStyle.Tile:
                        key.SetValue(@"WallpaperStyle", "1");
                        key.SetValue(@"TileWallpaper", "1");
                        break;
                    case DesktopBackgroundStyle.Fit:
                        key.SetValue(@"WallpaperStyle", "1");
                        key.SetValue(@"TileWallpaper", "1");
                        break;
                }

                // Signal windows the main background has changed.
                if (style != DesktopBackgroundStyle.Skip) WinAPI.SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, filename, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
                File.Delete(filename);
            }
        }
    }

    /// <summary>
    /// Расположение рисунка рабочего стола; Skip сохраняет рисунок, не сообщая о нем Windows.
    /// </summary>
    public enum DesktopBackgroundStyle
    {
        Center,
        Fit,
        Stretch,
        Tile,
        Skip
    }
}
