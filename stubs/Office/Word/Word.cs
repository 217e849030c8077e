// Stand-in for the Word interop assembly (Microsoft.Office.Interop.Word.dll): only the members OfficeOrg's
// WordDoc calls. Word's work goes to LibreOffice Writer (see ../LibreOffice.cs): Open checks that the file
// can be read, SaveAs converts it (a web page keeps its pictures inside), page counts come from its PDF
// rendering, and printing writes a TIFF.
// A new document holds the pictures added to it (fitted to a Letter page with 1-inch margins, as Word
// fits them) and is written as a flat OpenDocument text first. Cannot: open password-protected files,
// add pictures to an opened file, save a password, ask whether to save the changes of a document closed
// without wdDoNotSaveChanges (Close throws where Word would wait on its prompt).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using OfficeStandIn;

namespace Microsoft.Office.Interop.Word
{
    public enum WdUnits { wdCharacter = 1, wdWord = 2, wdLine = 5, wdStory = 6 }

    public enum WdMovementType { wdMove = 0, wdExtend = 1 }

    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1, wdPromptToSaveChanges = -2 }

    public enum WdStatistic { wdStatisticWords = 0, wdStatisticLines = 1, wdStatisticPages = 2, wdStatisticCharacters = 3 }

    public enum WdSaveFormat
    {
        wdFormatDocument = 0, wdFormatTemplate = 1, wdFormatText = 2, wdFormatRTF = 6, wdFormatHTML = 8,
        wdFormatWebArchive = 9, wdFormatXMLDocument = 12, wdFormatDocumentDefault = 16, wdFormatPDF = 17,
    }

    public interface _Application
    {
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public interface _Document
    {
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Application : _Application
    {
        public Application()
        {
            Documents = new Documents(this);
            Selection = new Selection();
        }

        public bool Visible { get; set; }
        public string Caption { get; set; }
        public string ActivePrinter { get; set; }
        public Documents Documents { get; private set; }
        public Selection Selection { get; private set; }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            foreach (Document doc in Documents.ToArray()) doc.Close(ref SaveChanges, ref OriginalFormat, ref RouteDocument);
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class Documents : List<Document>
    {
        readonly Application application;

        internal Documents(Application application)
        {
            this.application = application;
        }

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string path = (string)FileName;
            // LibreOffice cannot read the file (damaged, protected): Word would refuse to open it too.
            string pdf = LibreOffice.ToPdf(path);
            return Activate(new Document(application) { Source = path, Pdf = pdf });
        }

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            return Activate(new Document(application) { Pictures = new List<Picture>() });
        }

        Document Activate(Document doc)
        {
            Add(doc);
            application.Selection.Document = doc;
            application.Selection.Start = doc.Pictures == null ? 0 : doc.Pictures.Count;
            return doc;
        }
    }

    public class Document : _Document
    {
        readonly Application application;
        internal string Source, Pdf;
        /// <summary>The pictures of a new document, in order; null for an opened file.</summary>
        internal List<Picture> Pictures;
        /// <summary>False once pictures are added, until the next SaveAs.</summary>
        internal bool Saved = true;

        internal Document(Application application)
        {
            this.application = application;
        }

        /// <summary>The file Word's content is in: the opened file, or the new document written out (Letter, 1-inch margins).</summary>
        string Content()
        {
            if (Source != null) return Source;
            Source = Path.Combine(LibreOffice.TempFolder(), "document.fodt");
            LibreOffice.WriteFlat(Source, "text", new SizeF(612, 792), 72, new[] { Pictures });
            return Source;
        }

        /// <summary>Drops what was made from the old content of a new document.</summary>
        internal void Changed()
        {
            foreach (string file in new[] { Pdf, Pictures != null ? Source : null })
                if (file != null) Directory.Delete(Path.GetDirectoryName(file), true);
            Pdf = null;
            if (Pictures != null) Source = null;
        }

        public int ComputeStatistics(WdStatistic Statistic, ref object IncludeFootnotesAndEndnotes)
        {
            if (Statistic != WdStatistic.wdStatisticPages) throw new NotSupportedException("The Word stand-in counts pages only.");
            if (Pdf == null) Pdf = LibreOffice.ToPdf(Content());
            return LibreOffice.PageCount(Pdf);
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            string path = (string)FileName;
            Saved = true;
            WdSaveFormat format = FileFormat is WdSaveFormat ? (WdSaveFormat)FileFormat : WdSaveFormat.wdFormatDocument;
            switch (format)
            {
                case WdSaveFormat.wdFormatWebArchive: LibreOffice.SaveWebArchive(Content(), path); return;
                case WdSaveFormat.wdFormatHTML: LibreOffice.Convert(Content(), path, "html:HTML (StarWriter):EmbedImages"); return;
                case WdSaveFormat.wdFormatRTF: LibreOffice.Convert(Content(), path, "rtf:Rich Text Format"); return;
                case WdSaveFormat.wdFormatText: LibreOffice.Convert(Content(), path, "txt:Text"); return;
                case WdSaveFormat.wdFormatPDF: LibreOffice.Convert(Content(), path, "pdf:writer_pdf_Export"); return;
                case WdSaveFormat.wdFormatXMLDocument:
                case WdSaveFormat.wdFormatDocumentDefault: LibreOffice.Convert(Content(), path, "docx:MS Word 2007 XML"); return;
                default: LibreOffice.Convert(Content(), path, "doc:MS Word 97"); return;
            }
        }

        /// <summary>Prints to the file named by OutputFileName (a TIFF, as the document image writer makes).</summary>
        public void PrintOut(ref object Background, ref object Append, ref object Range, ref object OutputFileName,
            ref object From, ref object To, ref object Item, ref object Copies, ref object Pages, ref object PageType,
            ref object PrintToFile, ref object Collate, ref object ActivePrinterMacGX, ref object ManualDuplexPrint,
            ref object PrintZoomColumn, ref object PrintZoomRow, ref object PrintZoomPaperWidth, ref object PrintZoomPaperHeight)
        {
            LibreOffice.PrintToTiff(Content(), (string)OutputFileName);
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            if (!Saved && !Equals(SaveChanges, WdSaveOptions.wdDoNotSaveChanges))
                throw new NotSupportedException("The Word stand-in cannot ask whether to save the changes.");
            Changed();
            application.Documents.Remove(this);
        }
    }

    public class Selection
    {
        internal Document Document;
        internal int Start;

        public Selection()
        {
            InlineShapes = new InlineShapes(this);
        }

        public InlineShapes InlineShapes { get; private set; }

        /// <summary>With wdStory, moves to the end of the document.</summary>
        public int EndKey(ref object Unit, ref object Extend)
        {
            if ((WdUnits)Unit == WdUnits.wdStory && Document != null && Document.Pictures != null) Start = Document.Pictures.Count;
            return Start;
        }
    }

    public class InlineShape
    {
    }

    public class InlineShapes
    {
        readonly Selection selection;

        internal InlineShapes(Selection selection)
        {
            this.selection = selection;
        }

        /// <summary>Embeds the picture file at the selection, which then moves past it.</summary>
        public InlineShape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range)
        {
            Document doc = selection.Document;
            if (doc == null || doc.Pictures == null) throw new NotSupportedException("The Word stand-in adds pictures to new documents only.");
            Picture picture = Picture.Load(FileName);
            // Like Word, a picture larger than the text area (6.5 x 9 inches) shrinks to fit it.
            float scale = Math.Min(1, Math.Min(468 / picture.Bounds.Width, 648 / picture.Bounds.Height));
            picture.Bounds.Size = new SizeF(picture.Bounds.Width * scale, picture.Bounds.Height * scale);
            doc.Pictures.Insert(selection.Start++, picture);
            doc.Changed();
            doc.Saved = false;
            return new InlineShape();
        }
    }
}
