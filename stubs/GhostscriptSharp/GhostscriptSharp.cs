// Stand-in for GhostscriptSharp (GhostscriptSharp.dll, a .NET wrapper of the Ghostscript library).
// It holds only the members DocConverterLib's DrawDocSaver calls to turn a PDF into PostScript (and
// PostscriptDocConverter to render pages as PNG), and runs the `gs` program (Debian's ghostscript) to
// do it. Ghostscript no longer has the pswrite device; ps2write writes the same kind of file and is
// used in its place.
using System;
using System.Diagnostics;
using System.Drawing;
using GhostscriptSharp.Settings;

namespace GhostscriptSharp
{
    public class GhostscriptSettings
    {
        public GhostscriptSettings()
        {
            Page = new GhostscriptPages();
        }

        public GhostscriptDevices Device { get; set; }

        public GhostscriptPages Page { get; set; }

        /// <summary>
        /// Horizontal and vertical resolution, in dots per inch.
        /// </summary>
        public Size Resolution { get; set; }

        public GhostscriptPageSize Size { get; set; }
    }

    public static class GhostscriptWrapper
    {
        /// <summary>
        /// Converts inputPath into outputPath with the device, resolution and paper of settings.
        /// </summary>
        public static void GenerateOutput(string inputPath, string outputPath, GhostscriptSettings settings)
        {
            string device = settings.Device == GhostscriptDevices.pswrite ? "ps2write" : settings.Device.ToString();
            string arguments = "-q -dSAFER -dBATCH -dNOPAUSE -sDEVICE=" + device +
                " -r" + settings.Resolution.Width + "x" + settings.Resolution.Height;
            if (settings.Size != null)
                arguments += " -sPAPERSIZE=" + settings.Size.Native + " -dFIXEDMEDIA -dPDFFitPage";
            arguments += " -o \"" + outputPath + "\" \"" + inputPath + "\"";
            ProcessStartInfo info = new ProcessStartInfo("gs", arguments);
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new ApplicationException("Ghostscript failed: " + errors);
            }
        }
    }
}

namespace GhostscriptSharp.Settings
{
    public enum GhostscriptDevices
    {
        pswrite,
        png16m,
    }

    public enum GhostscriptPageSizes
    {
        a4,
    }

    public class GhostscriptPageSize
    {
        public GhostscriptPageSizes Native { get; set; }
    }

    /// <summary>
    /// Which pages to convert; only all of them is asked for.
    /// </summary>
    public class GhostscriptPages
    {
        public bool AllPages { get; set; }
    }
}
