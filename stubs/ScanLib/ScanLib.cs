// Stand-in for ScanLib, the scanner library (WIA and TWAIN devices) that TalsaRa's WIALoader uses; only the
// members it calls. The one device is a folder named by the environment variable TALSARA_SCAN_FOLDER:
// acquiring reads the folder's image files in name order. TALSARA_SCAN_DRIVER=twain reaches the device
// through the TWAIN adapter, anything else through WIA. With no folder set, or one that does not exist,
// there is no device.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ScanLib
{
    /// <summary>Finds the scanner device.</summary>
    public static class ScanAdapterFactory
    {
        /// <summary>The adapter of the scanner folder, or null when there is no device.</summary>
        public static ScanAdapter GetScannerAdapter()
        {
            string folder = Environment.GetEnvironmentVariable("TALSARA_SCAN_FOLDER");
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return null;
            }
            if (string.Equals(Environment.GetEnvironmentVariable("TALSARA_SCAN_DRIVER"), "twain", StringComparison.OrdinalIgnoreCase))
            {
                return new TwainAdapter(folder);
            }
            return new WiaAdapter(folder);
        }
    }

    /// <summary>A scanner device: the image files of a folder.</summary>
    public abstract class ScanAdapter
    {
        static readonly string[] Extensions = { ".bmp", ".png", ".jpg", ".jpeg", ".gif", ".tif", ".tiff" };
        readonly string folder;

        internal ScanAdapter(string folder)
        {
            this.folder = folder;
        }

        /// <summary>Reads the folder's images in name order; only the first one unless multiple.</summary>
        internal IEnumerable<Bitmap> ReadImages(bool multiple)
        {
            string[] files;
            try
            {
                files = Directory.GetFiles(folder);
            }
            catch (Exception e)
            {
                throw new ScanException("The scanner folder " + folder + " cannot be read.", e);
            }
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (Array.IndexOf(Extensions, Path.GetExtension(file).ToLowerInvariant()) < 0)
                {
                    continue;
                }
                Bitmap image;
                try
                {
                    using (Image read = Image.FromFile(file))
                    {
                        image = new Bitmap(read);
                    }
                }
                catch (Exception e)
                {
                    throw new ScanException("The scanned image " + file + " cannot be read.", e);
                }
                yield return image;
                if (!multiple)
                {
                    yield break;
                }
            }
        }
    }

    /// <summary>The device through TWAIN: the images come with the ScanEnd event.</summary>
    public class TwainAdapter : ScanAdapter, IDisposable
    {
        bool disposed;

        internal TwainAdapter(string folder)
            : base(folder)
        {
        }

        /// <summary>Raised when acquiring ends, with the images read.</summary>
        public event EventHandler<TwainEventArgs> ScanEnd;

        /// <summary>Reads all images of the device and raises ScanEnd; the folder device has no dialog of its own to show.</summary>
        public void AcquireImages(bool showUI)
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            Bitmap[] images = new List<Bitmap>(ReadImages(true)).ToArray();
            if (ScanEnd != null)
            {
                ScanEnd(this, new TwainEventArgs(images));
            }
        }

        public void Dispose()
        {
            disposed = true;
        }
    }

    /// <summary>The images of one TWAIN acquisition.</summary>
    public class TwainEventArgs : EventArgs
    {
        internal TwainEventArgs(Bitmap[] images)
        {
            Images = images;
        }

        public Bitmap[] Images { get; private set; }
    }

    /// <summary>The device through WIA: the images are returned as they are read.</summary>
    public class WiaAdapter : ScanAdapter
    {
        internal WiaAdapter(string folder)
            : base(folder)
        {
        }

        /// <summary>Reads the device's images, all of them or only the first; the folder device has no dialog of its own to show.</summary>
        public IEnumerable<Bitmap> AcquireImages(bool showUI, bool multiple)
        {
            return ReadImages(multiple);
        }
    }

    /// <summary>A device failure: the folder or one of its images cannot be read.</summary>
    public class ScanException : Exception
    {
        internal ScanException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
