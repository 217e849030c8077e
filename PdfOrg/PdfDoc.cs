/*
 * Represents a PDF file through two libraries. A PDFLibNet PDFWrapper reads the file and handles
 * the JPEG, text, PostScript and HTML exports. A PdfSharp PdfDocument receives image pages and is
 * the only source for .pdf saving. Load opens the file, records the largest page width and height
 * as the document size, then defers to the base class. A document opened through the wrapper has a
 * null PdfDocument, so AddImage and .pdf saving do nothing for it unless a copy carried one over.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using DocOrg;
using PDFLibNet;
using PdfSharp.Drawing;
using PdfSharp.Pdf;


namespace PdfOrg
{
    public sealed class PdfDoc : Document
    {
        #region Accessors
        public PDFWrapper Document { get; private set; }
        public PdfDocument PdfDocument { get; private set; }
        #endregion

        #region Constructors
        public PdfDoc() : base()
        {
        }

        public PdfDoc(string path) : base(path)
        {
        }

        /// <summary>
        /// Copies the base state first, so Path already refers to the source file when the new
        /// wrapper loads it.
        /// </summary>
        public PdfDoc(PdfDoc doc) : base(doc)
        {
            // The copy opens the file with a reader of its own: disposing either document leaves the other's.
            if (doc.Document != null)
            {
                Document = new PDFWrapper();
                Document.UserPassword = doc.Document.UserPassword;
                // A source wrapper with no pages gives a wrapper that keeps the password but is
                // never loaded.
                if (doc.Document.PageCount > 0)
                    Document.LoadPDF(Path);
            }
            PdfDocument = doc.PdfDocument != null ? (PdfDocument)doc.PdfDocument.Clone() : null;
        }

        public PdfDoc(Uri uri) : base(uri)
        {
        }
        #endregion

        #region Methods
        public override bool IsEmpty
        {
            get { return false; }
        }

        public override bool Load()
        {
            Document = new PDFWrapper();
            try
            {
                // FileShare.ReadWrite lets the file be opened even while another process holds it
                // open for writing.
                if (Uri != null)
                    Document.LoadPDF(new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                else if (File.Exists(Path))
                    Document.LoadPDF(Path);
                else
                    PdfDocument = new PdfDocument();
            }
            catch
            {
                // Any load failure returns false before the size is measured and without calling
                // base.Load, and Document stays set to the fresh wrapper.
                return false;
            }

            // Width and Height only grow here, each taking the larger of its current value and
            // every page's size, truncated to whole points. Pages of 612x792 and 842x595 on a
            // zero-sized document give Width 842 and Height 792.
            if (Document != null)
            {
                foreach (PDFPage page in Document.Pages.Values)
                    if (page.Width > Width)
                        Width = (int)page.Width;

                foreach (PDFPage page in Document.Pages.Values)
                    if (page.Height > Height)
                        Height = (int)page.Height;
            }
            else
            {
                foreach (PdfPage page in PdfDocument.Pages)
                    if (page.Width > Width)
                        Width = (int)page.Width.Point;

                foreach (PdfPage page in PdfDocument.Pages)
                    if (page.Height > Height)
                        Height = (int)page.Height.Point;
            }

            return base.Load();
        }

        public override bool Load(string password)
        {
	        // Works the same as Load(), but sets the user password before loading so that
	        // encrypted files can be opened.
	        Document = new PDFWrapper();
	        Document.UserPassword = password;
	        try
            {
                if (Uri != null)
                    Document.LoadPDF(new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                else if (File.Exists(Path))
                    Document.LoadPDF(Path);
                else
                    PdfDocument = new PdfDocument();
	        }
            catch
            {
                return false;
            }

            if (Document != null)
            {
                foreach (PDFPage page in Document.Pages.Values)
                    if (page.Width > Width)
                        Width = (int)page.Width;

                foreach (PDFPage page in Document.Pages.Values)
                    if (page.Height > Height)
                        Height = (int)page.Height;
            }
            else
            {
                foreach (PdfPage page in PdfDocument.Pages)
                    if (page.Width > Width)
                        Width = (int)page.Width.Point;

                foreach (PdfPage page in PdfDocument.Pages)
                    if (page.Height > Height)
                        Height = (int)page.Height.Point;
            }

            return base.Load(password);
        }

		public override void Dispose()
        {
            // Errors from either library are swallowed so that base.Dispose always runs.
            try
            {
                if (Document != null)
                    Document.Dispose();

                if (PdfDocument != null)
                    PdfDocument.Dispose();
            }
            catch
            {
            }

	        base.Dispose();
        }

        public override Document Clone()
        {
            return new PdfDoc(this);
        }

        #region Uses Document
        public override int Width{ get; set; }
        public override int Height{ get; set; }

        public override void Save(string path)
        {
            // The extension is lower-cased, so ".PDF" and ".pdf" match alike. Any other extension
            // writes nothing here, but base.Save still runs.
            switch (System.IO.Path.GetExtension(path).ToLower())
            {
                case ".jpg":
                case ".jpeg":
                    // 75 is passed as the JPEG quality argument.
                    if (Document != null)
                        Document.ExportJpg(path, 75);
                    break;

                case ".txt":
                    // Exports every page, from 1 through PageCount.
                    if (Document != null)
                        Document.ExportText(path, 1, Document.PageCount, true, true);
                    break;

                case ".ps":
                    if (Document != null)
                        Document.PrintToFile(path, 1, Document.Pages.Count);
                    break;

                case ".pdf":
                    if (PdfDocument != null)
                        PdfDocument.Save(path);
                    break;

                case ".htm":
                case ".html":
                    if (Document != null)
                        Document.ExportHtml(path, 1, Document.PageCount, true, true, false);
                    break;
            }

            base.Save(path);
        }

        public void AddImage(Image image, Point location)
        {
            if (PdfDocument != null)
            {
                // Each call appends a new page sized to the image's pixel dimensions, taken as
                // points.
                PdfPage page = PdfDocument.Pages.Add();
                page.Width = (XUnit)image.Size.Width;
                page.Height = (XUnit)image.Size.Height;
                // The image is drawn at its own size from the given location, so a nonzero
                // location pushes part of it past the page edge.
                using (XGraphics graphics = XGraphics.FromPdfPage(page))
                using (XImage xImage = ToXImage(image))
                    graphics.DrawImage(xImage, location.X, location.Y, image.Width, image.Height);
            }
        }

        public void AddImage(Image image, Rectangle rectangle)
        {
            if (PdfDocument != null)
            {
                PdfPage page = PdfDocument.Pages.Add();
                page.Width = (XUnit)image.Size.Width;
                page.Height = (XUnit)image.Size.Height;
                // Unlike the Point overload, the image is scaled to fill the rectangle.
                using (XGraphics graphics = XGraphics.FromPdfPage(page))
                using (XImage xImage = ToXImage(image))
                    graphics.DrawImage(xImage, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            }
        }

        /// <summary>
        /// The core build of PDFsharp reads images from BMP or JPEG data only.
        /// </summary>
        private static XImage ToXImage(Image image)
        {
            MemoryStream stream = new MemoryStream();
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            // Saving leaves the stream positioned at its end, so it is rewound before the image is
            // read back.
            stream.Position = 0;
            return XImage.FromStream(stream);
        }

        public static bool IsSupportedFormat(string path)
        {
            List<string> formats = new List<string>
            {
                ".pdf",
            };
            // The check is case-insensitive, and a path with no extension yields an empty string,
            // which never matches.
            return formats.Contains(System.IO.Path.GetExtension(path).ToLower());
        }
        #endregion

        #region Filter
        /// <summary>
        /// A file pattern paired with FilterDescription, for building a file-type filter.
        /// </summary>
        public static string FilterString
        {
            get { return "*.pdf"; }
        }

        public static string FilterDescription
        {
            get { return "Pdf files"; }
        }
        #endregion
        #endregion
    }
}
