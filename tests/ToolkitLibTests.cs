/*
 * Unit tests check ToolkitLib helpers: recursive file search, time and memory-size text, raw
 * memory copy, bitmap-to-region conversion, pixel comparison across formats, and window-style
 * checks. Each test builds its own inputs (a temp folder, small bitmaps, forms) and disposes or
 * deletes them, so tests share no state and need no run order.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using ToolkitLib;
using Xunit;

namespace Tests
{
    public class ToolkitLibTests
    {
        [Fact]
        public void GetFilesCollectsEveryPatternFromAllSubfolders()
        {
            // A fresh Guid folder keeps each run from seeing files left by another.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            try
            {
                // b.txt matches neither pattern and must be left out; the sub files show that
                // search recurses.
                foreach (string name in new[] { "a.svbd", "b.txt", Path.Combine("sub", "c.pdf"), Path.Combine("sub", "d.svbd") })
                    File.WriteAllText(Path.Combine(root, name), "");
                string[] files = FileToolkit.GetFiles(root, "*.svbd;*.pdf");
                // Sorting makes the assertion independent of the order in which files come back.
                Array.Sort(files, StringComparer.Ordinal);
                Assert.Equal(new[] { Path.Combine(root, "a.svbd"), Path.Combine(root, "sub", "c.pdf"), Path.Combine(root, "sub", "d.svbd") }, files);
                // A folder that does not exist must give an empty array, not an exception.
                Assert.Empty(FileToolkit.GetFiles(Path.Combine(root, "missing"), "*.svbd"));
            }
            finally
            {
                // Recursive delete runs even when an assertion fails.
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void SystemInfoFormatsTimeAndMemorySize()
        {
            // 3723004 ms = 3600000 + 120000 + 3000 + 4, so one hour, two minutes, three seconds,
            // four ms.
            Assert.Equal("1 h 2 min 3 sec 4 ms", Toolkit.TimeToString(3723004));
            // Zero parts are dropped, leaving the trailing space of the minute part.
            Assert.Equal("1 min ", Toolkit.TimeToString(60000));
            Assert.Equal("512 bytes", Toolkit.MemorySizeToString(512));
            // 2048 = 2 × 1024 and 3221225472 = 3 × 1024³, so the unit plus exact byte count is
            // shown.
            Assert.Equal("2 KB (2048 bytes)", Toolkit.MemorySizeToString(2048));
            Assert.Equal("3 GB (3221225472 bytes)", Toolkit.MemorySizeToString(3221225472));
        }

        [Fact]
        public unsafe void CopyMemoryCopiesCountBytesFromSourceToDestination()
        {
            byte[] source = { 1, 2, 3, 4, 5 }, destination = new byte[5];
            // Pinning keeps the pointers valid during the copy; a count of 4 leaves the fifth byte
            // zero.
            fixed (byte* s = source, d = destination)
                WinAPI.CopyMemory((IntPtr)d, (IntPtr)s, 4);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0 }, destination);
        }

        [Fact]
        public void RegionFromBitmapCoversExactlyTheNonTransparentRuns()
        {
            using (var bitmap = new Bitmap(1, 5))
            {
                // White is the transparent color, so the region should hold row 0 and rows 2–3.
                Color[] column = { Color.Black, Color.White, Color.Black, Color.Black, Color.White };
                for (int y = 0; y < column.Length; y++)
                    bitmap.SetPixel(0, y, column[y]);
                using (Region region = GraphicsToolkit.RegionFromBitmap(bitmap, Color.White))
                    for (int y = 0; y < column.Length; y++)
                        Assert.Equal(column[y] == Color.Black, region.IsVisible(0.5f, y + 0.5f));
            }
        }

        [Fact]
        public void CompareBitmapsComparesPixelsWhateverTheirFormats()
        {
            using (var rgb = new Bitmap(3, 2, PixelFormat.Format24bppRgb))
            using (var argb = new Bitmap(3, 2, PixelFormat.Format32bppArgb))
            {
                // The argb bitmap is painted opaque black to hold the same colors as the untouched
                // rgb one.
                for (int x = 0; x < 3; x++)
                    for (int y = 0; y < 2; y++)
                        argb.SetPixel(x, y, Color.Black);
                rgb.SetPixel(1, 1, Color.Red);
                argb.SetPixel(1, 1, Color.Red);
                Assert.True(GraphicsToolkit.CompareBitmaps(rgb, argb));
                // A single differing pixel must make the comparison fail.
                argb.SetPixel(2, 0, Color.Blue);
                Assert.False(GraphicsToolkit.CompareBitmaps(rgb, argb));
            }
        }

        [Fact]
        public void HasStyleTellsWhetherTheControlHasTheGivenStyle()
        {
            using (var form = new Form())
            using (var box = new TextBox())
            {
                Assert.True(ControlToolkit.HasStyle(form, (int)WinAPI.GeneralWindowStyles.WS_SYSMENU));
                Assert.False(ControlToolkit.HasStyle(form, (int)WinAPI.GeneralWindowStyles.WS_VSCROLL));
                // One method checks both general and extended styles.
                Assert.True(ControlToolkit.HasStyle(box, (int)WinAPI.ExtendedWindowStyles.WS_EX_CLIENTEDGE));
                Assert.False(ControlToolkit.HasStyle(form, (int)WinAPI.ExtendedWindowStyles.WS_EX_CLIENTEDGE));
            }
        }
    }
}
