using DocOrg;
using OfficeOrg;

namespace WordDocConverterLib
{
    public class WordDocConverter : DocConverter<WordDoc>
    {
        public new static string FilterString { get { return "*.doc;*.docx;*.docm;*.dotx;*.dotm;*.dot;*.rtf"; } }
        public new static string FilterDescription { get { return "Word files"; } }
    }
}
