// Stand-in for the Visio interop assembly (Microsoft.Office.Interop.Visio.dll): only the members OfficeOrg's
// VisioDoc and the Visio converter call. Visio's work goes to LibreOffice Draw, which reads Visio drawings
// (see ../LibreOffice.cs): the pages are those of the drawing's PDF rendering, Page.Export draws one at 96
// dpi, printing writes a TIFF. Cannot: save in a Visio format (LibreOffice only reads them); SaveAs writes
// what LibreOffice Draw writes for the extension (.odg, .pdf, .svg, .png...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeStandIn;

namespace Microsoft.Office.Interop.Visio
{
    public enum VisPrintOutRange { visPrintAll = 0, visPrintCurrentPage = 2, visPrintFromTo = 1 }

    public interface IVApplication
    {
        bool Visible { get; set; }
        void Quit();
    }

    public interface IVDocument
    {
        void Close();
    }

    public class Application : IVApplication
    {
        public Application()
        {
            Documents = new Documents();
        }

        public bool Visible { get; set; }
        public Documents Documents { get; private set; }

        public void Quit()
        {
            foreach (Document doc in Documents.ToArray()) doc.Close();
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class Documents : List<Document>
    {
        public Document Open(string FileName)
        {
            Document doc = new Document(this, FileName, LibreOffice.ToPdf(FileName));
            Add(doc);
            return doc;
        }
    }

    public class Document : IVDocument
    {
        readonly Documents documents;
        readonly string source, pdf;

        internal Document(Documents documents, string source, string pdf)
        {
            this.documents = documents;
            this.source = source;
            this.pdf = pdf;
            Pages = new Pages();
            for (int i = 1; i <= LibreOffice.PageCount(pdf); i++) Pages.Add(new Page(pdf, i));
        }

        public Pages Pages { get; private set; }

        public void SaveAs(string FileName)
        {
            LibreOffice.Convert(source, FileName, Path.GetExtension(FileName).TrimStart('.').ToLower());
        }

        /// <summary>Prints to OutputFilename (a TIFF, as the document image writer makes).</summary>
        public void PrintOut(VisPrintOutRange PrintRange, int FromPage, int ToPage, bool ScaleCurrentViewToPaper, string PrinterName,
            bool PrintToFile, string OutputFilename, int Copies, bool Collate, bool ColorAsBlack)
        {
            LibreOffice.PrintToTiff(pdf, OutputFilename);
        }

        public void Close()
        {
            Directory.Delete(Path.GetDirectoryName(pdf), true);
            documents.Remove(this);
        }
    }

    public class Pages : List<Page>
    {
        /// <summary>The page with the given number (from 1).</summary>
        public new Page this[int Index]
        {
            get { return base[Index - 1]; }
        }
    }

    public class Page
    {
        readonly string pdf;
        readonly int number;

        internal Page(string pdf, int number)
        {
            this.pdf = pdf;
            this.number = number;
        }

        /// <summary>Draws the page to an image file, in the format its extension names.</summary>
        public void Export(string FileName)
        {
            LibreOffice.ExportPage(pdf, number, FileName);
        }
    }
}
