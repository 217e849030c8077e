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
    }
}
