// Part of the Office stand-ins (stubs/Office): the work they hand on to Debian's packages. LibreOffice
// (soffice --headless --convert-to) opens, converts and writes the documents; poppler-utils (pdfinfo,
// pdftoppm) count and draw their pages; Ghostscript prints them to TIFF. New documents are written as
// flat OpenDocument files first. Each stand-in assembly links this file and keeps its own soffice
// profile per process, so two of them never wait on one profile's lock.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace OfficeStandIn
{
    /// <summary>A picture placed on a page, its bounds in points.</summary>
    internal sealed class Picture
    {
        public byte[] Png;
        public RectangleF Bounds;

        /// <summary>Reads an image file; the size in points comes from its resolution (96 dpi when it has none).</summary>
        public static Picture Load(string file)
        {
            using (Image image = Image.FromFile(file))
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                float dpiX = image.HorizontalResolution > 1 ? image.HorizontalResolution : 96, dpiY = image.VerticalResolution > 1 ? image.VerticalResolution : 96;
                return new Picture { Png = stream.ToArray(), Bounds = new RectangleF(0, 0, image.Width * 72f / dpiX, image.Height * 72f / dpiY) };
            }
        }
    }

    internal static class LibreOffice
    {
        static readonly object sync = new object();
        static readonly string name = typeof(LibreOffice).Assembly.GetName().Name;
        /// <summary>This process's own soffice profile for this assembly.</summary>
        static readonly string profile = Path.Combine(Path.GetTempPath(), "talsara-soffice-" + Process.GetCurrentProcess().Id + "-" + name);

        static LibreOffice()
        {
            // The profiles of processes that have ended are removed.
            foreach (string dir in Directory.GetDirectories(Path.GetTempPath(), "talsara-soffice-*-" + name))
            {
                int id;
                if (int.TryParse(Path.GetFileName(dir).Split('-')[2], out id) && !Process.GetProcesses().Any(p => p.Id == id))
                    try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }

        /// <summary>Runs a program and returns what it printed; a failing exit code throws.</summary>
        public static string Run(string program, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, string.Join(" ", args.Select(a => "\"" + a.Replace("\"", "\\\"") + "\"")));
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0) throw new IOException(program + ": " + error.Result.Trim());
                return output;
            }
        }

        public static string TempFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "talsara-office-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Converts source into a new temp folder ("ext" or "ext:filter[:options]") and returns the folder.</summary>
        public static string ConvertToFolder(string source, string format, string inFilter = null)
        {
            string dir = TempFolder();
            List<string> args = new List<string> { "-env:UserInstallation=" + new Uri(profile).AbsoluteUri, "--headless", "--norestore", "--convert-to", format, "--outdir", dir };
            if (inFilter != null) args.Add("--infilter=" + inFilter);
            args.Add(Path.GetFullPath(source));
            lock (sync) Run("soffice", args.ToArray());
            if (Directory.GetFiles(dir).Length == 0)
            {
                Directory.Delete(dir);
                throw new IOException("LibreOffice cannot convert " + source + " to " + format.Split(':')[0]);
            }
            return dir;
        }

        /// <summary>Converts source to target; files written beside the result (pictures of an HTML page) go beside target.</summary>
        public static void Convert(string source, string target, string format, string inFilter = null)
        {
            string dir = ConvertToFolder(source, format, inFilter);
            string result = Path.Combine(dir, Path.GetFileNameWithoutExtension(source) + "." + format.Split(':')[0]);
            string targetDir = Path.GetDirectoryName(Path.GetFullPath(target));
            foreach (string file in Directory.GetFiles(dir))
                if (file != result) File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
            File.Copy(result, target, true);
            Directory.Delete(dir, true);
        }

        /// <summary>The pages of a document as a temp PDF file.</summary>
        public static string ToPdf(string source)
        {
            string pdf = Path.Combine(TempFolder(), "pages.pdf");
            if (Path.GetExtension(source).ToLower() == ".pdf") File.Copy(source, pdf);
            else Convert(source, pdf, "pdf");
            return pdf;
        }

        public static int PageCount(string pdf)
        {
            return int.Parse(Regex.Match(Run("pdfinfo", pdf), @"Pages:\s*(\d+)").Groups[1].Value);
        }

        /// <summary>The size of the first page, in points.</summary>
        public static SizeF PageSize(string pdf)
        {
            Match m = Regex.Match(Run("pdfinfo", pdf), @"Page size:\s*([\d.]+) x ([\d.]+)");
            return new SizeF(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
        }

        /// <summary>Draws page (from 1) to an image file, in the format its extension names; at 96 dpi unless a size in pixels is given.</summary>
        public static void ExportPage(string pdf, int page, string file, int width = 0, int height = 0)
        {
            string png = Path.Combine(TempFolder(), "page");
            List<string> args = new List<string> { "-f", page.ToString(), "-l", page.ToString(), "-png", "-singlefile" };
            args.AddRange(width > 0 ? new[] { "-scale-to-x", width.ToString(), "-scale-to-y", height.ToString() } : new[] { "-r", "96" });
            args.AddRange(new[] { pdf, png });
            Run("pdftoppm", args.ToArray());
            using (Image image = Image.FromFile(png + ".png"))
                image.Save(file, ImageFormatOf(file));
            Directory.Delete(Path.GetDirectoryName(png), true);
        }

        public static ImageFormat ImageFormatOf(string file)
        {
            switch (Path.GetExtension(file).ToLower())
            {
                case ".jpg": case ".jpeg": return ImageFormat.Jpeg;
                case ".bmp": return ImageFormat.Bmp;
                case ".gif": return ImageFormat.Gif;
                case ".tif": case ".tiff": return ImageFormat.Tiff;
                default: return ImageFormat.Png;
            }
        }

        /// <summary>Prints a document to a multi-page TIFF file, as the Office document image writer does.</summary>
        public static void PrintToTiff(string source, string tif)
        {
            string pdf = ToPdf(source);
            Run("gs", "-q", "-dBATCH", "-dNOPAUSE", "-dSAFER", "-sDEVICE=tiff24nc", "-r96", "-sOutputFile=" + tif, pdf);
            Directory.Delete(Path.GetDirectoryName(pdf), true);
        }

        /// <summary>Saves a document as a web archive (.mht): its HTML export and pictures in one MIME file.</summary>
        public static void SaveWebArchive(string source, string mht)
        {
            string dir = ConvertToFolder(source, "html");
            StringBuilder text = new StringBuilder("MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"part\"; type=\"text/html\"\r\n");
            foreach (string file in Directory.GetFiles(dir).OrderBy(f => Path.GetExtension(f).ToLower() == ".html" ? 0 : 1))
            {
                bool html = Path.GetExtension(file).ToLower() == ".html";
                text.Append("\r\n--part\r\nContent-Type: " + (html ? "text/html; charset=\"utf-8\"" : "image/" + Path.GetExtension(file).TrimStart('.').ToLower()));
                text.Append("\r\nContent-Transfer-Encoding: base64\r\nContent-Location: " + Path.GetFileName(file) + "\r\n\r\n");
                text.Append(System.Convert.ToBase64String(File.ReadAllBytes(file), Base64FormattingOptions.InsertLineBreaks));
            }
            File.WriteAllText(mht, text.Append("\r\n--part--\r\n").ToString());
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Writes a flat OpenDocument file: kind "text" puts every picture of the first page in its own
        /// paragraph (inline, at its size); "presentation" and "drawing" place each page's pictures at their bounds.
        /// </summary>
        public static void WriteFlat(string path, string kind, SizeF page, float margin, IEnumerable<IEnumerable<Picture>> pages)
        {
            Func<float, string> pt = v => v.ToString("0.##", CultureInfo.InvariantCulture) + "pt";
            StringBuilder x = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<office:document xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\"");
            x.Append(" xmlns:style=\"urn:oasis:names:tc:opendocument:xmlns:style:1.0\" xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\"");
            x.Append(" xmlns:draw=\"urn:oasis:names:tc:opendocument:xmlns:drawing:1.0\" xmlns:fo=\"urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0\"");
            x.Append(" xmlns:svg=\"urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0\" office:version=\"1.2\" office:mimetype=\"application/vnd.oasis.opendocument." + (kind == "drawing" ? "graphics" : kind) + "\">");
            x.Append("<office:styles/><office:automatic-styles><style:page-layout style:name=\"PL\"><style:page-layout-properties fo:page-width=\"" + pt(page.Width) + "\" fo:page-height=\"" + pt(page.Height) + "\" fo:margin=\"" + pt(margin) + "\"/></style:page-layout></office:automatic-styles>");
            x.Append("<office:master-styles><style:master-page style:name=\"" + (kind == "text" ? "Standard" : "Default") + "\" style:page-layout-name=\"PL\"/></office:master-styles>");
            x.Append("<office:body><office:" + kind + ">");
            int n = 0;
            foreach (IEnumerable<Picture> pictures in pages)
            {
                if (kind != "text") x.Append("<draw:page draw:name=\"page" + ++n + "\" draw:master-page-name=\"Default\">");
                foreach (Picture p in pictures)
                {
                    x.Append(kind == "text" ? "<text:p><draw:frame text:anchor-type=\"as-char\"" : "<draw:frame svg:x=\"" + pt(p.Bounds.X) + "\" svg:y=\"" + pt(p.Bounds.Y) + "\"");
                    x.Append(" svg:width=\"" + pt(p.Bounds.Width) + "\" svg:height=\"" + pt(p.Bounds.Height) + "\"><draw:image><office:binary-data>");
                    x.Append(System.Convert.ToBase64String(p.Png)).Append("</office:binary-data></draw:image></draw:frame>").Append(kind == "text" ? "</text:p>" : "");
                }
                if (kind != "text") x.Append("</draw:page>");
                else break;
            }
            x.Append("</office:" + kind + "></office:body></office:document>");
            File.WriteAllText(path, x.ToString());
        }
    }
}
