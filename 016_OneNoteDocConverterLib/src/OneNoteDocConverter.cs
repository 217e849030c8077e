using DocOrg;
using OfficeOrg;
using DrawLib;
using WordDocConverterLib;

namespace OneNoteDocConverterLib
{
    public class OneNoteDocConverter : DocConverter<OneNoteDoc>
    {
        #region Constructors
        public OneNoteDocConverter()
            : base()
        {
        }
        #endregion

        #region Methods

        public static string FilterString
        {
            get
            {
                return "*.one;*.onepkg";
            }
        }
        public static string FilterDescription
        {
            get
            {
                return "OneNote files";
            }
        }

        #endregion
    }
}
