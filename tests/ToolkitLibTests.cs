using System;
using System.IO;
using ToolkitLib;
using Xunit;

namespace Tests
{
    public class ToolkitLibTests
    {
        [Fact]
        public void GetFilesCollectsEveryPatternFromAllSubfolders()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            try
            {
                foreach (string name in new[] { "a.svbd", "b.txt", Path.Combine("sub", "c.pdf"), Path.Combine("sub", "d.svbd") })
                    File.WriteAllText(Path.Combine(root, name), "");
                string[] files = FileToolkit.GetFiles(root, "*.svbd;*.pdf");
                Array.Sort(files, StringComparer.Ordinal);
                Assert.Equal(new[] { Path.Combine(root, "a.svbd"), Path.Combine(root, "sub", "c.pdf"), Path.Combine(root, "sub", "d.svbd") }, files);
                Assert.Empty(FileToolkit.GetFiles(Path.Combine(root, "missing"), "*.svbd"));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void SystemInfoFormatsTimeAndMemorySize()
        {
            Assert.Equal("1 h 2 min 3 sec 4 ms", Toolkit.TimeToString(3723004));
            Assert.Equal("1 min ", Toolkit.TimeToString(60000));
            Assert.Equal("512 bytes", Toolkit.MemorySizeToString(512));
            Assert.Equal("2 KB (2048 bytes)", Toolkit.MemorySizeToString(2048));
            Assert.Equal("3 GB (3221225472 bytes)", Toolkit.MemorySizeToString(3221225472));
        }

        [Fact]
        public unsafe void CopyMemoryCopiesCountBytesFromSourceToDestination()
        {
            byte[] source = { 1, 2, 3, 4, 5 }, destination = new byte[5];
            fixed (byte* s = source, d = destination)
                WinAPI.CopyMemory((IntPtr)d, (IntPtr)s, 4);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0 }, destination);
        }
    }
}
