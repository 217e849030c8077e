// Stand-in for PDFLibNet (PDFLibNet.dll), a .NET wrapper of the xpdf library. It holds only the members
// PdfOrg calls (PDFWrapper, PDFPage) and hands the work to Debian's poppler-utils: pdfinfo reads the
// page count and sizes, pdftoppm, pdftotext, pdftops and pdftohtml export. A wrong password or a
// damaged file makes LoadPDF throw.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PDFLibNet {
    /// <summary>A page of the loaded document; its size in points.</summary>
    public class PDFPage {
        public double Width { get; internal set; }
        public double Height { get; internal set; }
    }

    public class PDFWrapper : IDisposable {
        private string path;
        private string tempPath;

        public PDFWrapper() {
            this.Pages = new Dictionary<int, PDFPage>();
        }

        public string UserPassword { get; set; }

        /// <summary>The pages by number, from 1.</summary>
        public Dictionary<int, PDFPage> Pages { get; private set; }

        public int PageCount { get { return this.Pages.Count; } }

        private string Run(string tool, params object[] args) {
            var all = (string.IsNullOrEmpty(this.UserPassword) ? new object[0] : new object[] { "-upw", this.UserPassword }).Concat(args);
            var info = new ProcessStartInfo(tool, string.Join(" ", all.Select(a => "\"" + a.ToString().Replace("\"", "\\\"") + "\"")));
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = info.RedirectStandardError = true;
            using (var p = Process.Start(info)) {
                var error = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new IOException(tool + ": " + error.Result.Trim());
                return output;
            }
        }

        /// <summary>Opens the file and reads its pages; throws if it is damaged or the password is wrong.</summary>
        public bool LoadPDF(string fileName) {
            var info = this.Run("pdfinfo", "-f", 1, "-l", int.MaxValue, fileName);
            this.path = fileName;
            this.Pages.Clear();
            foreach (Match m in Regex.Matches(info, @"^Page\s+(\d+) size:\s+([\d.]+) x ([\d.]+)", RegexOptions.Multiline)) {
                this.Pages[int.Parse(m.Groups[1].Value)] = new PDFPage {
                    Width = double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture),
                    Height = double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture)
                };
            }
            return true;
        }

        /// <summary>Reads the stream to its end into a temporary file and opens that.</summary>
        public bool LoadPDF(Stream stream) {
            this.DeleteTemp();
            this.tempPath = System.IO.Path.GetTempFileName();
            using (stream)
            using (var file = File.Create(this.tempPath)) {
                stream.CopyTo(file);
            }
            return this.LoadPDF(this.tempPath);
        }

        /// <summary>Saves the pages as JPEG: one page to fileName, more as fileName less its extension plus "-n.jpg".</summary>
        public void ExportJpg(string fileName, int quality) {
            var root = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(fileName)), System.IO.Path.GetFileNameWithoutExtension(fileName));
            if (this.PageCount == 1)
                this.Run("pdftoppm", "-jpeg", "-jpegopt", "quality=" + quality, "-singlefile", this.path, root);
            else
                this.Run("pdftoppm", "-jpeg", "-jpegopt", "quality=" + quality, this.path, root);
        }

        /// <summary>Saves the text of the pages; physicalLayout keeps the page layout, else rawOrder keeps the content-stream order.</summary>
        public void ExportText(string fileName, int firstPage, int lastPage, bool physicalLayout, bool rawOrder) {
            var args = new List<object> { "-f", firstPage, "-l", lastPage };
            if (physicalLayout) args.Add("-layout");
            else if (rawOrder) args.Add("-raw");
            args.Add(this.path);
            args.Add(fileName);
            this.Run("pdftotext", args.ToArray());
        }

        /// <summary>Saves the pages as PostScript.</summary>
        public void PrintToFile(string fileName, int firstPage, int lastPage) {
            this.Run("pdftops", "-f", firstPage, "-l", lastPage, this.path, fileName);
        }

        /// <summary>Saves the pages as HTML, with or without their images, as one file or one per page.</summary>
        public void ExportHtml(string fileName, int firstPage, int lastPage, bool withImages, bool singleFile, bool noFrames) {
            var args = new List<object> { "-q", "-f", firstPage, "-l", lastPage };
            if (!withImages) args.Add("-i");
            if (singleFile) args.Add("-s");
            if (noFrames) args.Add("-noframes");
            args.Add(this.path);
            args.Add(fileName);
            this.Run("pdftohtml", args.ToArray());
        }

        private void DeleteTemp() {
            if (this.tempPath != null) File.Delete(this.tempPath);
            this.tempPath = null;
        }

        public void Dispose() {
            this.DeleteTemp();
            this.Pages.Clear();
        }
    }
}
