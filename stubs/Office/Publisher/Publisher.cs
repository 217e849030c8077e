// Stand-in for the Publisher interop assembly (Microsoft.Office.Interop.Publisher.dll): only the members
// OfficeOrg's PublisherDoc and the Publisher converter call. Publisher's work goes to LibreOffice Draw (see
// ../LibreOffice.cs), which reads .pub files: an opened file's pages are those of its PDF rendering and
// Page.SaveAsPicture draws one at 96 dpi. A new publication (Letter, one page) holds pictures and is written
// as a flat OpenDocument drawing first. Nothing here can write .pub: a "publication" is saved as an
// OpenDocument drawing under the name given (LibreOffice, and so this stand-in, read it back; Publisher would not).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;
using OfficeStandIn;

namespace Microsoft.Office.Interop.Publisher
{
    public enum PbSaveOptions { pbPromptToSaveChanges = 1, pbSaveChanges = 2, pbDoNotSaveChanges = 3 }

    public enum PbWizard { pbWizardNone = 0 }

    public enum PbFileFormat { pbFilePublication = 1, pbFileHTMLFiltered = 5, pbFileWebArchive = 6, pbFilePDF = 2 }

    public class Application
    {
        readonly List<Document> documents = new List<Document>();

        public Document Open(string Filename, bool ReadOnly, bool AddToRecentFiles, PbSaveOptions SaveChanges)
        {
            Document doc = new Document(documents) { Source = Filename, Pdf = LibreOffice.ToPdf(Filename) };
            for (int i = 1; i <= LibreOffice.PageCount(doc.Pdf); i++) doc.Pages.Add(new Page(doc));
            SizeF size = LibreOffice.PageSize(doc.Pdf);
            foreach (Page page in doc.Pages) page.Size = size;
            documents.Add(doc);
            return doc;
        }

        public Document NewDocument(PbWizard Wizard, int Design)
        {
            Document doc = new Document(documents) { IsNew = true };
            doc.Pages.Add(new Page(doc));
            documents.Add(doc);
            return doc;
        }

        public void Quit()
        {
            foreach (Document doc in documents.ToArray()) doc.Close();
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class Document
    {
        readonly List<Document> documents;
        internal string Source, Pdf;
        internal bool IsNew;

        internal Document(List<Document> documents)
        {
            this.documents = documents;
            Pages = new Pages(this);
        }

        public Pages Pages { get; private set; }

        /// <summary>The file the pages are in: the opened file, or the new publication written out.</summary>
        string Content()
        {
            if (Source != null) return Source;
            Source = Path.Combine(LibreOffice.TempFolder(), "publication.fodg");
            LibreOffice.WriteFlat(Source, "drawing", Pages[1].Size, 0, Pages.Select(p => p.Shapes.Pictures));
            return Source;
        }

        internal string Rendered()
        {
            return Pdf ?? (Pdf = LibreOffice.ToPdf(Content()));
        }

        /// <summary>Drops what was made from the old content of a new publication.</summary>
        internal void Changed()
        {
            foreach (string file in new[] { Pdf, IsNew ? Source : null })
                if (file != null) Directory.Delete(Path.GetDirectoryName(file), true);
            Pdf = null;
            if (IsNew) Source = null;
        }

        public void SaveAs(string Filename, PbFileFormat Format, bool AddToRecentFiles)
        {
            switch (Format)
            {
                case PbFileFormat.pbFileWebArchive: LibreOffice.SaveWebArchive(Content(), Filename); break;
                case PbFileFormat.pbFileHTMLFiltered: LibreOffice.Convert(Content(), Filename, "html:draw_html_Export"); break;
                case PbFileFormat.pbFilePDF: LibreOffice.Convert(Content(), Filename, "pdf:draw_pdf_Export"); break;
                default: LibreOffice.Convert(Content(), Filename, "odg:draw8"); break;
            }
        }

        public void Close()
        {
            Changed();
            documents.Remove(this);
        }
    }

    public class Pages : List<Page>
    {
        readonly Document document;

        internal Pages(Document document)
        {
            this.document = document;
        }

        /// <summary>The page with the given number (from 1).</summary>
        public new Page this[int Index]
        {
            get { return base[Index - 1]; }
        }

        /// <summary>Adds Count blank pages, of the first page's size, after page number After.</summary>
        public Page Add(int Count, int After)
        {
            if (!document.IsNew) throw new NotSupportedException("The Publisher stand-in adds pages to new publications only.");
            for (int i = 0; i < Count; i++) Insert(After, new Page(document) { Size = this[1].Size });
            document.Changed();
            return this[After + 1];
        }
    }

    public class Page
    {
        readonly Document document;
        internal SizeF Size = new SizeF(612, 792);

        internal Page(Document document)
        {
            this.document = document;
            Shapes = new Shapes(document);
        }

        public float Width { get { return Size.Width; } }
        public float Height { get { return Size.Height; } }
        public Shapes Shapes { get; private set; }

        /// <summary>Draws the page to an image file at 96 dpi, in the format its extension names.</summary>
        public void SaveAsPicture(string Filename)
        {
            LibreOffice.ExportPage(document.Rendered(), document.Pages.IndexOf(this) + 1, Filename);
        }
    }

    public class Shape
    {
    }

    public class Shapes
    {
        readonly Document document;
        internal readonly List<Picture> Pictures = new List<Picture>();

        internal Shapes(Document document)
        {
            this.document = document;
        }

        /// <summary>Embeds the picture file at Left, Top, Width x Height points.</summary>
        public Shape AddPicture(string Filename, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height)
        {
            Picture picture = Picture.Load(Filename);
            picture.Bounds = new RectangleF(Left, Top, Width, Height);
            Pictures.Add(picture);
            document.Changed();
            return new Shape();
        }
    }
}
