/*
 * Exercises the document types of DocOrg and its sibling libraries against real files in a private
 * temporary folder. Each test builds a document from a path, calls Load, and checks what Load,
 * Save, Clone, Dispose and the Saved and Closed events leave behind. The PDF tests first write
 * their input with PdfDoc itself through MakePdf, then read it back. xUnit makes a new instance
 * for every test, so each test gets its own folder, which Dispose deletes with everything in it.
 */
using System;
using System.Drawing;
using System.IO;
using ArchiveLib;
using DocOrg;
using ImageLib;
using PdfOrg;
using TextLib;
using Xunit;

namespace Tests
{
    public class DocumentTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps the folders of tests running at the same time apart;
        /// CreateDirectory returns the new folder, and its FullName is kept.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DocumentTests" + Guid.NewGuid())).FullName;

        public void Dispose() { Directory.Delete(dir, true); }

        string TextFile(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void TextDocLoadsItsFileAndTheCopyGetsANewId()
        {
            var doc = new TextDoc(TextFile("notes.txt", "first line"));
            Assert.True(doc.Load());
            Assert.Equal("first line", doc.Text.ToString());
            Assert.True(doc.IsLoaded);
            Assert.Equal("notes", doc.Name);
            Assert.Equal("notes.txt", doc.NameWithExtension);
            // The clone must get a new ID while keeping the name and the loaded text, and it must
            // have that text without a second Load call.
            var copy = (TextDoc)doc.Clone();
            Assert.NotEqual(doc.ID, copy.ID);
            Assert.Equal(doc.Name, copy.Name);
            Assert.Equal("first line", copy.Text.ToString());
        }

        [Fact]
        public void SaveSetsPathAndNameClearsModifiedAndRaisesSaved()
        {
            var doc = new TextDoc(TextFile("a.txt", "x"));
            doc.Load();
            doc.Change();
            Assert.True(doc.Modified);
            DocEventArgs saved = null;
            doc.Saved += (s, e) => saved = e;
            string target = Path.Combine(dir, "b.txt");
            // Saving under another path moves the document there: Path becomes the target, and
            // Name becomes its file name without extension, "b".
            doc.Save(target);
            Assert.Equal(target, doc.Path);
            Assert.Equal("b", doc.Name);
            Assert.False(doc.Modified);
            // If Saved is not raised, saved stays null and reading State throws, which also fails
            // the test.
            Assert.Equal(DocState.Saved, saved.State);
            // A read-only document ignores Change, so Modified stays false after the save cleared
            // it.
            doc.ReadOnly = true;
            doc.Change();
            Assert.False(doc.Modified);
        }

        [Fact]
        public void DisposeRaisesClosedOnceThroughTheOverride()
        {
            var doc = new ImageDoc(Path.Combine(dir, "none.png"));
            int closed = 0;
            doc.Closed += (s, e) => closed++;
            using (doc) { }
            // The using block has already disposed the document once; the second call must not
            // raise Closed again, so the count stays at 1.
            doc.Dispose();
            Assert.Equal(1, closed);
        }

        [Fact]
        public void ImageDocSplitsAnAnimatedGifIntoFrames()
        {
            // Two 1x1 frames, black then white.
            byte[] frame0 = { 0x21, 0xF9, 4, 0, 10, 0, 0, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 0x44, 1, 0 };
            // frame1 is a copy of frame0 with only the byte at index 20 replaced, so the two
            // frames differ there alone.
            byte[] frame1 = (byte[])frame0.Clone();
            frame1[20] = 0x4C;
            string path = Path.Combine(dir, "anim.gif");
            using (var fs = File.Create(path))
            {
                fs.Write(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 1, 0, 1, 0, 0x80, 0, 0, 0, 0, 0, 255, 255, 255 }, 0, 19);
                fs.Write(frame0, 0, frame0.Length);
                fs.Write(frame1, 0, frame1.Length);
                fs.WriteByte(0x3B);
            }
            using (var doc = new ImageDoc(path))
            {
                Assert.True(doc.Load());
                Assert.Equal(2, doc.Images.Count);
                Assert.Equal(255, ((Bitmap)doc.Images[1]).GetPixel(0, 0).R);
                Assert.Equal(0, ((Bitmap)doc.Images[0]).GetPixel(0, 0).R);
            }
        }

        /// <summary>
        /// Writes made.pdf in the test folder from one 200x100 bitmap added twice, first at a point
        /// and then into a rectangle of the same size; the loading tests expect two pages of 200 by
        /// 100 from it. With a non-null userPassword, the file is saved with that user password
        /// set. Load comes first, and the images and the security settings are then applied to the
        /// loaded document.
        /// </summary>
        string MakePdf(string userPassword)
        {
            string path = Path.Combine(dir, "made.pdf");
            using (var doc = new PdfDoc())
            using (var image = new Bitmap(200, 100))
            {
                doc.Load();
                doc.AddImage(image, Point.Empty);
                doc.AddImage(image, new Rectangle(0, 0, 200, 100));
                if (userPassword != null) doc.PdfDocument.SecuritySettings.UserPassword = userPassword;
                doc.Save(path);
            }
            return path;
        }

        [Fact]
        public void PdfDocLoadsAPdfItMadeWithItsPages()
        {
            using (var doc = new PdfDoc(MakePdf(null)))
            {
                Assert.True(doc.Load());
                Assert.Equal(2, doc.Document.PageCount);
                Assert.Equal(200, doc.Width);
                Assert.Equal(100, doc.Height);
                // A copy reads the file with a reader of its own: disposing it leaves the document's.
                using (var copy = (PdfDoc)doc.Clone())
                    Assert.Equal(2, copy.Document.PageCount);
                Assert.Equal(2, doc.Document.PageCount);
            }
        }

        [Fact]
        public void PdfDocRefusesAWrongPassword()
        {
            using (var doc = new PdfDoc(MakePdf("secret")))
            {
                // Load returns false, without throwing, both with no password and with a wrong
                // one; only the right password loads, and it is kept in Password.
                Assert.False(doc.Load());
                Assert.False(doc.Load("wrong"));
                Assert.True(doc.Load("secret"));
                Assert.Equal("secret", doc.Password);
                Assert.Equal(2, doc.Document.Pages.Count);
            }
        }

        [Fact]
        public void ArchiveDocDecompressesAnArchive()
        {
            string archive = Path.Combine(dir, "pack.zip");
            // The entry is stored under its bare file name, as GetFiles lists "inside.txt" without
            // the folder.
            ArchiveDoc.Compress(archive, new[] { TextFile("inside.txt", "packed") });
            var doc = new ArchiveDoc(archive);
            Assert.Equal(new[] { "inside.txt" }, doc.GetFiles(null));
            // The out folder does not exist yet, and the extracted file must still appear in it.
            doc.Decompress(Path.Combine(dir, "out"), null);
            Assert.Equal("packed", File.ReadAllText(Path.Combine(dir, "out", "inside.txt")));
        }

        [Fact]
        public void RemoveAllRemovesOnlyTheMatchingDocuments()
        {
            var app = new DocOrg.Application();
            var keep = new TextDoc("keep.txt");
            app.Documents.AddRange(new[] { new TextDoc("a.txt"), keep, new TextDoc("b.txt") });
            app.ActiveDocument = keep;
            // RemoveAll returns the number it removed: two of the three documents match the
            // predicate.
            Assert.Equal(2, app.Documents.RemoveAll(d => d != keep));
            Assert.Equal(new Document[] { keep }, app.Documents.ToArray());
            Assert.True(app.Documents.Contains(keep.ID));
            // The active document stays active when one before it goes.
            Assert.Same(keep, app.ActiveDocument);
        }
    }
}
