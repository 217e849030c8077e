namespace WebArchiveDocConverterLib {
    using System.Drawing;
    using DocOrg;
    using DrawLib;
    using HtmlLib;

    /*<remarks>
    <para>
    Instances of this class convert web-archive files to web-archive documents.
    </para>
    </remarks>*/

    public class WebArchiveDocConverter:DocConverter<WebArchiveDoc> {
        /*<summary>
        The file types accepted by this file converter in the form of a filter string.
        </summary>*/

        public static string FilterString {
            get {
                return "*.mht;*.mhtml";
            }
        }

        /*<summary>
        A textual description of the filter string.
        </summary>*/

        public static string FilterDescription {
            get {
                return "Web archive files";
            }
        }

        /*<summary>
        Converts the archive to a drawing document: the page captured by the given HtmlCapture, cut into pages of the given screen size.
        </summary>*/

        public override T1 Convert<T1>(WebArchiveDoc doc, params object[] parameters) {
            DrawDoc drawDoc = new DrawDoc(doc.Path);
            foreach (Bitmap image in ((HtmlCapture)parameters[1]).CreateImages(doc.Path, (Size)parameters[0]))
                drawDoc.Pages.Add(new DrawPage(new DrawObject[] { new DrawImage(image) }));
            return drawDoc as T1;
        }
    }
}
