/*
 * Turns a PDF into a drawing document by exporting its pages as JPEG files at quality 90 into a
 * new temporary folder, loading each file as an image on its own page, and then deleting the
 * folder.
 */
using System.IO;
using System.Linq;
using PDFLibNet;
using DocOrg;
using PdfOrg;
using DrawLib;

namespace PdfDocConverterLib
{
    public class PdfDocConverter : DocConverter<PdfDoc>
    {
        public static string FilterString
        {
            get
            {
                return "*.pdf";
            }
        }

        public static string FilterDescription
        {
            get
            {
                return "Pdf files";
            }
        }

        /// <summary>
        /// One page image per PDF page, exported by the document's PDFWrapper.
        /// </summary>
        public override T1 Convert<T1>(PdfDoc doc, params object[] parameters)
        {
            // The random folder name keeps each call's export files apart.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            doc.Document.ExportJpg(Path.Combine(dir, "page.jpg"), 90);
            DrawDoc drawDoc = new DrawDoc(doc.Path);
            // Pages are added in file-name order, so page order depends on how the export names
            // its files.
            foreach (string page in Directory.GetFiles(dir).OrderBy(name => name))
                drawDoc.Pages.Add(new DrawPage(new DrawObject[] { new DrawImage(LoadImage(page)) }));
            Directory.Delete(dir, true);
            // The as cast gives null when T1 is not compatible with DrawDoc.
            return drawDoc as T1;
        }
    }
}
