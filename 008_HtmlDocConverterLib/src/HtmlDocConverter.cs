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
    }
}
