/*
 * Runs the Office document types and their converters on files made for each test, either by
 * DrawDocSaver or by the command-line tools soffice, pdfinfo, pdftoppm and 7z. Run starts each
 * tool as a child process and fails the test on a non-zero exit code. Board writes a DrawDoc with
 * a given page count in the format its extension names. The produced files are read back to count
 * PDF pages or to check file signatures. Everything, including LibreOffice's user profile, goes
 * into a per-test temporary folder that Dispose deletes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocConverterLib;
using DocOrg;
using DrawLib;
using OfficeOrg;
using Xunit;

namespace Tests
{
    /// <summary>The Office converters with the parameters FindPlugin passes, and DrawDocSaver, on the LibreOffice stand-in.</summary>
    public class OfficeTests : IDisposable
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "OfficeTests" + Guid.NewGuid())).FullName;

        public void Dispose() { Directory.Delete(dir, true); }

        static string Run(string program, string args)
        {
            // Standard output is redirected so Run can return it, and redirection requires
            // UseShellExecute to be false.
            var info = new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
            {
                // Output is read to the end before WaitForExit, since a child that fills the pipe
                // would otherwise block and never exit.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }

        /// <summary>Converts a file with LibreOffice (own profile) into the test folder.</summary>
        string Soffice(string file, string format, string inFilter = "")
        {
            // The profile under the test folder keeps this soffice from sharing settings or a
            // running instance with the user's own. The returned path is the input's path with the
            // new extension, which matches where --outdir puts the result only because every input
            // here is already in dir.
            Run("soffice", "-env:UserInstallation=file://" + dir + "/profile --headless --convert-to " + format + " " + inFilter + " --outdir " + dir + " " + file);
            return Path.ChangeExtension(file, format);
        }

        static int PdfPages(string pdf)
        {
            // Takes the number after "Pages:" in pdfinfo's output; without a match the group is
            // empty and int.Parse throws.
            return int.Parse(Regex.Match(Run("pdfinfo", pdf), @"Pages:\s*(\d+)").Groups[1].Value);
        }

        /// <summary>True for an OLE compound file, the legacy .doc/.xls/.ppt format.</summary>
        static bool IsCompoundFile(string path)
        {
            // A file shorter than four bytes yields fewer than four and compares false.
            return System.IO.File.ReadAllBytes(path).Take(4).SequenceEqual(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 });
        }

        /// <summary>
        /// Each 600x800 page gets a filled red ellipse at (20,20), 200 wide and 100 + 50·i high, so
        /// page 0's is 100 high and page 1's is 150.
        /// </summary>
        string Board(int pages, string name)
        {
            var doc = new DrawDoc();
            for (int i = 0; i < pages; i++)
            {
                var page = new DrawPage(new Size(600, 800), Color.White);
                page.Objects.Add(new DrawEllipse(new RectangleF(20, 20, 200, 100 + 50 * i)) { Filled = true, Pen = new Pen(Color.Red, 3) });
                doc.Pages.Add(page);
            }
            string path = Path.Combine(dir, name);
            Assert.True(new DrawDocSaver().Save(doc, path, 96, 96));
            return path;
        }

        /// <summary>
        /// Because this helper is named File, it hides System.IO.File inside the class, which is
        /// why the framework's File is written out in full here.
        /// </summary>
        string File(string name, string text)
        {
            string path = Path.Combine(dir, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void BoardSavedAsPdfHasItsPages()
        {
            string pdf = Board(2, "board.pdf");
            Assert.Equal(2, PdfPages(pdf));
            // With -singlefile, pdftoppm renders only the first page, into the PDF's path plus
            // .png; (120,70) is the centre of that page's ellipse in board pixels.
            Run("pdftoppm", "-r 72 -png -singlefile " + pdf + " " + pdf);
            using (var page = new Bitmap(pdf + ".png"))
                Assert.Equal(Color.Red.ToArgb(), page.GetPixel(120, 70).ToArgb());
        }

        [Fact]
        public void BoardSavedAsDocxReadsBackWithItsPages()
        {
            string docx = Board(2, "board.docx");
            Assert.StartsWith("PK", System.IO.File.ReadAllText(docx)); // Word 2007 XML, not the 97 format
            Assert.Equal(2, PdfPages(Soffice(docx, "pdf")));
        }

        [Fact]
        public void PowerPointConverterDrawsEachSlideAtScreenResolution()
        {
            var doc = new PowerPointDoc(Board(3, "board.pptx"));
            Assert.True(doc.Load());
            // The expected 960x720 at 96 per inch is 10 by 7.5 inches per slide. The source is
            // disposed before the result is checked, so the pages must not depend on it.
            var result = new PowerPointDocConverterLib.PowerPointDocConverter().Convert<DrawDoc>(doc, new SizeF(96, 96));
            doc.Dispose();
            Assert.Equal(3, result.Pages.Count);
            Assert.Equal(new SizeF(960, 720), result.Pages[2].Size);
            Assert.Equal("board", result.Name);
            // Saving with the .ppt extension must produce a compound file.
            Assert.True(IsCompoundFile(Board(1, "board.ppt")));
        }

        [Fact]
        public void PublisherConverterDrawsEachPage()
        {
            var doc = new PublisherDoc(Board(2, "board.pub"));
            Assert.True(doc.Load());
            var result = new PublisherDocConverterLib.PublisherDocConverter().Convert<DrawDoc>(doc);
            doc.Save(Path.Combine(dir, "board.htm"));
            doc.Save(Path.Combine(dir, "board.mht"));
            doc.Dispose();
            Assert.Equal(2, result.Pages.Count);
            Assert.Matches("(?i)<html", System.IO.File.ReadAllText(Path.Combine(dir, "board.htm")));
            Assert.StartsWith("MIME-Version", System.IO.File.ReadAllText(Path.Combine(dir, "board.mht")));
        }

        [Fact]
        public void VisioConverterDrawsEachPage()
        {
            // Each VDX page is 8.5 by 11 units and holds one two-point line shape; two such pages
            // go into the file.
            Func<int, string> page = i => "<Page ID='" + i + "'><PageSheet><PageProps><PageWidth>8.5</PageWidth><PageHeight>11</PageHeight></PageProps></PageSheet>"
                + "<Shapes><Shape ID='1' Type='Shape'><XForm><PinX>3</PinX><PinY>8</PinY><Width>2</Width><Height>1</Height></XForm>"
                + "<Geom IX='0'><MoveTo IX='1'><X>0</X><Y>0</Y></MoveTo><LineTo IX='2'><X>2</X><Y>1</Y></LineTo></Geom></Shape></Shapes></Page>";
            var doc = new VisioDoc(File("drawing.vdx", "<VisioDocument xmlns='http://schemas.microsoft.com/visio/2003/core'><Pages>" + page(0) + page(1) + "</Pages></VisioDocument>"));
            Assert.True(doc.Load());
            // Disposing a clone must leave doc open for the conversion that follows.
            doc.Clone().Dispose();
            var result = new VisioDocConverterLib.VisioDocConverter().Convert<DrawDoc>(doc);
            VisioDoc.QuitAllInstances();
            doc.Dispose();
            Assert.Equal(2, result.Pages.Count);
            // 8.5 and 11 units at 96 each give 816 by 1056.
            Assert.Equal(new SizeF(816, 1056), result.Pages[0].Size);
        }

        string TwoPageDocx()
        {
            // The second paragraph starts a new page through page-break-before, and --infilter
            // names the import filter for the HTML, so the resulting docx has two pages. Each call
            // rewrites letter.html and letter.docx.
            return Soffice(File("letter.html", "<p>Page one</p><p style='page-break-before: always'>Page two</p>"), "docx", "--infilter=\"HTML (StarWriter)\"");
        }

        [Fact]
        public void WordAndOneNoteConvertersCutTheCaptureIntoWordsPages()
        {
            // One HtmlCapture serves both conversions and is disposed after them.
            using (var capture = new HtmlCapture(1))
            {
                var word = new WordDoc(TwoPageDocx());
                Assert.True(word.Load());
                var result = new WordDocConverterLib.WordDocConverter().Convert<DrawDoc>(word, false, capture);
                word.Dispose();
                Assert.Equal(2, result.Pages.Count);
                Assert.Equal("letter", result.Name);

                // The OneNote stand-in passes through what LibreOffice reads: here a Word file named .one.
                string one = Path.Combine(dir, "notes.one");
                // The target must not exist yet, since File.Copy with two arguments does not
                // overwrite.
                System.IO.File.Copy(TwoPageDocx(), one);
                var notes = new OneNoteDoc(one);
                Assert.True(notes.Load());
                var copy = (OneNoteDoc)notes.Clone();
                result = new OneNoteDocConverterLib.OneNoteDocConverter().Convert<DrawDoc>(copy, capture);
                copy.Dispose();
                notes.Dispose();
                Assert.Equal(2, result.Pages.Count);
                Assert.Equal("notes", result.Name);
            }
        }

        [Fact]
        public void ExcelConverterCutsTheCaptureIntoPagesOfTheGivenSize()
        {
            // Forty rows holding the numbers 1 to 40 are written as CSV and turned into an xlsx.
            var doc = new ExcelDoc(Soffice(File("sheet.csv", string.Join("\n", Enumerable.Range(1, 40))), "xlsx"));
            Assert.True(doc.Load());
            using (var capture = new HtmlCapture(1))
            {
                // Pages are cut 60 high, so the forty rows need more than one page.
                var result = new ExcelDocConverterLib.ExcelDocConverter().Convert<DrawDoc>(doc, false, false, new Size(800, 60), capture);
                doc.Save(Path.Combine(dir, "saved.xlsx"));
                // Save moves Path to its target, so each signature check reads the file just
                // written: a zip for .xlsx and a compound file for .xls.
                Assert.StartsWith("PK", System.IO.File.ReadAllText(doc.Path));
                doc.Save(Path.Combine(dir, "saved.xls"));
                Assert.True(IsCompoundFile(doc.Path));
                doc.Dispose();
                Assert.True(result.Pages.Count > 1);
                Assert.Equal(60, result.Pages[0].Size.Height);
            }
        }

        [Fact]
        public void DisposingACloneLeavesItsSourceOpen()
        {
            // Word's document is changed and not saved: it is closed without a save prompt.
            var word = new WordDoc(false);
            Assert.True(word.Load());
            using (var image = new Bitmap(40, 40)) word.AddPicture(image, true);
            word.Clone().Dispose();
            // The source's document must still be among its application's open documents after the
            // clone is disposed; the same check follows below for the workbook and the
            // presentation.
            Assert.Contains(word.Document, word.Application.Documents);
            word.Dispose();

            var excel = new ExcelDoc(false);
            Assert.True(excel.Load());
            excel.Clone().Dispose();
            Assert.Contains(excel.Workbook, excel.Application.Workbooks);
            excel.Dispose();

            var slides = new PowerPointDoc();
            Assert.True(slides.Load());
            slides.Clone().Dispose();
            Assert.Contains(slides.Presentation, slides.Application.Presentations);
            slides.Dispose();

            // An InfoPath form template (a cabinet; 7z reads a zip as well), exported by a clone.
            File("manifest.xsf", "<xsf:xDocumentClass xmlns:xsf='http://schemas.microsoft.com/office/infopath/2003/solutionDefinition'><xsf:views><xsf:view name='View 1'>"
                + "<xsf:mainpane transform='view1.xsl'/></xsf:view></xsf:views><xsf:fileNew><xsf:initialXmlDocument href='template.xml'/></xsf:fileNew></xsf:xDocumentClass>");
            File("view1.xsl", "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:template match='/'><html><body><p><xsl:value-of select='/name'/></p></body></html></xsl:template></xsl:stylesheet>");
            File("template.xml", "<name>Ann</name>");
            string xsn = Path.Combine(dir, "form.xsn");
            Run("7z", "a -tzip " + xsn + " " + string.Join(" ", new[] { "manifest.xsf", "view1.xsl", "template.xml" }.Select(f => Path.Combine(dir, f))));
            var form = new InfoPathDoc(xsn);
            Assert.True(form.Load());
            var copy = form.Clone();
            copy.Save(Path.Combine(dir, "form.pdf"));
            copy.Dispose();
            // The form has one view, and its export must come out as a single PDF page.
            Assert.Equal(1, PdfPages(Path.Combine(dir, "form.pdf")));
            // The source disposed first leaves the form its clone shares open.
            copy = form.Clone();
            form.Dispose();
            copy.Save(Path.Combine(dir, "copy.pdf"));
            copy.Dispose();
            Assert.Equal(1, PdfPages(Path.Combine(dir, "copy.pdf")));
        }
    }
}
