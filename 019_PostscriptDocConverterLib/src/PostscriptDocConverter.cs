using DocOrg;
using DrawLib;
using PostscriptLib;

namespace PostscriptDocConverterLib
{
    public class PostscriptDocConverter : DocConverter< PostscriptDoc >
    {
        public static string FilterString
        {
            get
            {
                return "*.ps;*.eps";
            }
        }

        public static string FilterDescription
        {
            get
            {
                return "Postscript files";
            }
        }
    }
}
