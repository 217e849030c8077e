/*
 * Converts an open Visio document into a DrawDoc by exporting each page to a temporary PNG,
 * loading that image and storing it as a one-image page.
 */
using DocOrg;
using OfficeOrg;
using DrawLib;
using System.IO;

using ML = Microsoft.Office.Interop.Visio;


namespace VisioDocConverterLib
{
    public class VisioDocConverter : DocConverter<VisioDoc>
    {

        public static string FilterString
        {
            get { return "*.vsd;*.vss;*.vst;*.vdx;*.vsx;*.vtx"; }
        }

        public static string FilterDescription
        {
            get { return "Visio files"; }
        }


        public VisioDocConverter() : base()
        {
        }

        /// <summary>
        /// Each page of the drawing becomes a page of pictures, as Visio exports it.
        /// </summary>
        public override T1 Convert<T1>(VisioDoc doc, params object[] parameters)
        {
            DrawDoc drawDoc = new DrawDoc(doc.Path);
            // Visio page indices start at 1, so the loop runs through Count inclusive.
            for (int i = 1; i <= doc.Document.Pages.Count; i++)
            {
                // The ID and page index give each export its own temp path, e.g. page 2 becomes
                // ID_2.png.
                string file = Path.Combine(Path.GetTempPath(), doc.ID + "_" + i + ".png");
                doc.Document.Pages[i].Export(file);
                drawDoc.Pages.Add(new DrawPage(new DrawObject[] { new DrawImage(LoadImage(file)) }));
                File.Delete(file);
            }
            // The "as" cast yields null when T1 is not DrawDoc-compatible.
            return drawDoc as T1;
        }
        
    }
}
