using DocOrg;
using OfficeOrg;
using DrawLibrary;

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
        
    }
}
