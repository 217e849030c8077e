namespace WebArchiveDocConverterLib {
    using DocOrg;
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
    }
}
