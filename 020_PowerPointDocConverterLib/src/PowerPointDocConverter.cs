using DocOrg;
using OfficeOrg;
using System.Drawing.Imaging;

namespace PowerPointDocConverterLib
{
    public class PowerPointDocConverter : DocConverter<PowerPointDoc>
    {
        public static string FilterString { get { return ("*.ppt;*.pptx;*.pptm;*.potx"); } }
        public static string FilterDescription { get { return ("PowerPoint files"); } }
        public PowerPointDocConverter() 
        {

        }
    }
}
