/*
 * Renders an HTML document's path into bitmaps through a caller-supplied capture object and builds
 * a drawing document with one page per bitmap, each page holding just that image.
 */
using System.Drawing;
using DrawLib;
using HtmlLib;
using DocOrg;

namespace HtmlDocConverterLib
{
    public class HtmlDocConverter : DocConverter<HtmlDoc>
    {
        public static string FilterString
        {
            get
            {
                // Semicolon-separated wildcard patterns.
                return "*.htm;*.html;*.shtml;*.xml;*.xhtml;*.xht;*.asp;*.aspx;*.url";
            }
        }

        public static string FilterDescription
        {
            get
            {
                return "Html files";
            }
        }
        public HtmlDocConverter()
        {
        }

        /// <summary>
        /// The page captured by the given HtmlCapture, cut into pages of the given screen size.
        /// </summary>
        public override T1 Convert<T1>(HtmlDoc doc, params object[] parameters)
        {
            DrawDoc drawDoc = new DrawDoc(doc.Path);
            // The parameters must hold a Size at index 0 and an HtmlCapture at index 1; a missing
            // or mistyped entry makes the cast throw.
            foreach (Bitmap image in ((HtmlCapture)parameters[1]).CreateImages(doc.Path, (Size)parameters[0]))
                drawDoc.Pages.Add(new DrawPage(new DrawObject[] { new DrawImage(image) }));
            // The as-cast yields null when T1 is not compatible with DrawDoc.
            return drawDoc as T1;
        }
    }
}
