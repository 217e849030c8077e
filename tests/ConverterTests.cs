/*
 * Tests the document converter plugins end to end. Each test writes sample files into its own
 * temporary folder, some of them made by the command-line tools gs, c44 and djvm, and opens them
 * as the DocOrg document types. It then converts them to a DrawDoc through the plugin DLL.
 * AssertPages checks the page count and that every rendered page shows a dark mark. Convert finds
 * the plugin by the document's type name, so a new document type needs a matching DLL and class in
 * bin/Plugins.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DjvuLib;
using DocOrg;
using DrawLib;
using HtmlLib;
using ImageLib;
using PdfOrg;
using PostscriptLib;
using TextLib;
using Xunit;

namespace Tests
{
    // Each converter is loaded from bin/Plugins/ and called as TalsaRa's DocConverter.FindPlugin calls it.
    public class ConverterTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, which
        /// Dispose removes with everything in it.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ConverterTests" + Guid.NewGuid())).FullName;

        public void Dispose() { Directory.Delete(dir, true); }

        static DrawDoc Convert(Document doc, params object[] parameters)
        {
            // The names follow the document type: a PdfDoc loads PdfDocConverterLib.dll and
            // creates PdfDocConverterLib.PdfDocConverter.
            string name = doc.GetType().Name + "ConverterLib";
            // Climbs four folders up from the test's base directory to reach bin/Plugins.
            string plugin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "bin", "Plugins", name + ".dll");
            // CreateInstanceFrom loads the assembly from that path and returns a handle, which
            // Unwrap turns into the converter object.
            var converter = (IDocConverter)Activator.CreateInstanceFrom(plugin, name + "." + doc.GetType().Name + "Converter").Unwrap();
            return (DrawDoc)converter.Convert<DrawDoc>(doc, parameters);
        }

        // Every page shows something dark on its white background.
        static void AssertPages(int count, DrawDoc doc)
        {
            Assert.Equal(count, doc.Pages.Count);
            foreach (DrawPage page in doc.Pages)
                using (Bitmap image = page.ToImage())
                    Assert.True(Shows(image));
        }

        /// <summary>
        /// Samples every third pixel in each direction and takes a red value below 128 as dark, so
        /// a page rendered all white returns false; a mark thinner than three pixels can fall
        /// between samples.
        /// </summary>
        static bool Shows(Bitmap image)
        {
            for (int y = 0; y < image.Height; y += 3)
                for (int x = 0; x < image.Width; x += 3)
                    if (image.GetPixel(x, y).R < 128) return true;
            return false;
        }

        string File(string name, string text)
        {
            string path = Path.Combine(dir, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// A 200 by 100 white picture with a 160 by 60 black box, so Shows finds a dark pixel on
        /// the page made from it.
        /// </summary>
        string Picture(string name, ImageFormat format)
        {
            string path = Path.Combine(dir, name);
            using (var image = new Bitmap(200, 100))
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, 20, 20, 160, 60);
                image.Save(path, format);
            }
            return path;
        }

        /// <summary>
        /// Waits for the tool to exit so its output file is written before the next step uses it.
        /// </summary>
        static void Run(string tool, string arguments)
        {
            using (Process p = Process.Start(new ProcessStartInfo(tool, arguments) { UseShellExecute = false }))
                p.WaitForExit();
        }

        [Fact]
        public void ImageAndTextBecomePages()
        {
            var image = new ImageDoc(Picture("a.png", ImageFormat.Png));
            image.Load();
            AssertPages(1, Convert(image));

            // Forty lines at this font do not fit one 400 by 300 page, so the converter has to
            // split the text.
            string text = string.Join(Environment.NewLine, Enumerable.Range(1, 40).Select(i => "Line " + i + " of the text"));
            var doc = new TextDoc(File("a.txt", text));
            doc.Load();
            DrawDoc drawDoc = Convert(doc, new Font("Times New Roman", 12, FontStyle.Regular), 16f, new Size(400, 300));
            Assert.True(drawDoc.Pages.Count > 1);
            AssertPages(drawDoc.Pages.Count, drawDoc);
            // The pages hold the whole text, in order.
            Assert.Equal(text, string.Concat(drawDoc.Pages.Select(p => p.Objects.OfType<DrawString>().Single().String)));
            // The text stays readable on the board's black slide colour, which the program gives every opened page.
            drawDoc.Pages[0].BackColor = Color.Black;
            using (Bitmap page = drawDoc.Pages[0].ToImage())
                Assert.Equal(Color.White.ToArgb(), page.GetPixel(page.Width - 2, page.Height - 2).ToArgb());
        }

        // Two PostScript pages with a black square each.
        string Postscript()
        {
            // Each page fills a 200 by 200 point square and ends with showpage, giving two pages.
            string square = "newpath 100 100 moveto 300 100 lineto 300 300 lineto 100 300 lineto closepath fill showpage\n";
            return File("a.ps", "%!PS\n" + square + square);
        }

        string Pdf(string passwords)
        {
            // Ghostscript's pdfwrite device turns that PostScript into a.pdf; passwords is added
            // to the command line as it stands, and is empty for an open file.
            Run("gs", "-q -sDEVICE=pdfwrite " + passwords + " -o \"" + Path.Combine(dir, "a.pdf") + "\" \"" + Postscript() + "\"");
            return Path.Combine(dir, "a.pdf");
        }

        [Fact]
        public void PdfGivesOnePagePerPdfPage()
        {
            var doc = new PdfDoc(Pdf(""));
            Assert.True(doc.Load());
            AssertPages(2, Convert(doc));
        }

        [Fact]
        public void PasswordPdfOpensOnlyWithTheRightPassword()
        {
            var doc = new PdfDoc(Pdf("-sOwnerPassword=owner -sUserPassword=secret"));
            // With a user password set, Load without one and Load with a wrong one both return
            // false; only secret opens the file, and its converted pages must render.
            Assert.False(doc.Load());
            Assert.False(doc.Load("wrong"));
            Assert.True(doc.Load("secret"));
            AssertPages(2, Convert(doc));
        }

        [Fact]
        public void DjvuAndPostscriptPagesAreRendered()
        {
            // c44 encodes the picture as one DjVu page, and djvm -c bundles two copies of it into
            // the two-page a.djvu.
            string page = Picture("p.jpg", ImageFormat.Jpeg), djvu = Path.Combine(dir, "a.djvu");
            Run("c44", "\"" + page + "\" \"" + page + ".djvu\"");
            Run("djvm", "-c \"" + djvu + "\" \"" + page + ".djvu\" \"" + page + ".djvu\"");
            AssertPages(2, Convert(new DjvuDoc(djvu), 96));

            AssertPages(2, Convert(new PostscriptDoc(Postscript()), 96, 96));
        }

        [Fact]
        public void HtmlShortcutAndWebArchiveAreCutIntoScreenPages()
        {
            // A black div 1000 pixels high is taller than one 800 by 600 screen, so the converter
            // cuts it into two pages.
            string body = "<html><body><div style=\"height:1000px;background:#000\">x</div></body></html>";
            string html = File("a.html", body);
            // One capture object serves all three conversions.
            using (var capture = new HtmlCapture(1))
            {
                AssertPages(2, Convert(new HtmlDoc(html), new Size(800, 600), capture));
                // An Internet shortcut whose URL is the file address of the same page gives the
                // same two pages.
                AssertPages(2, Convert(new HtmlDoc(File("a.url", "[InternetShortcut]\r\nURL=" + new Uri(html) + "\r\n")), new Size(800, 600), capture));
                // The page's one picture, shown 1000 pixels high, is found in the archive under its address.
                string picture;
                using (var tall = new Bitmap(1, 1))
                using (var stream = new MemoryStream())
                {
                    using (Graphics g = Graphics.FromImage(tall)) g.Clear(Color.Black);
                    tall.Save(stream, ImageFormat.Png);
                    picture = System.Convert.ToBase64String(stream.ToArray());
                }
                // The archive holds the page and the PNG, each named by its Content-Location, and
                // the PNG's address matches the img src.
                string mht = "MIME-Version: 1.0\r\nContent-Type: multipart/related; type=\"text/html\"; boundary=\"b\"\r\n\r\n--b\r\n" +
                    "Content-Type: text/html\r\nContent-Transfer-Encoding: 8bit\r\nContent-Location: http://archive.test/a.html\r\n\r\n" +
                    "<html><body><img width=10 height=1000 src=\"http://archive.test/p.png\"></body></html>" +
                    "\r\n--b\r\nContent-Type: image/png\r\nContent-Transfer-Encoding: base64\r\nContent-Location: http://archive.test/p.png\r\n\r\n" +
                    picture + "\r\n--b--\r\n";
                AssertPages(2, Convert(new WebArchiveDoc(File("a.mht", mht)), new Size(800, 600), capture));
            }
        }
    }
}
