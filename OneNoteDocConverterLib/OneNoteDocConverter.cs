/*
 * Converts a OneNote document by saving it to a .docx in a temporary folder named after its ID,
 * loading that file as a Word document and passing it to the Word converter, then deleting the
 * folder whether or not conversion succeeded.
 */
using System.IO;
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
                // Semicolon-separated patterns, so a file dialog matches both extensions.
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

        /// <summary>
        /// Parameters: the HtmlCapture. The notes are published as a Word document, which the Word
        /// converter turns into pages.
        /// </summary>
        public override T1 Convert<T1>(OneNoteDoc doc, params object[] parameters)
        {
            string dir = Path.Combine(Path.GetTempPath(), doc.ID);
            Directory.CreateDirectory(dir);
            try
            {
                string docx = Path.Combine(dir, doc.Name + ".docx");
                doc.Save(docx);
                // Returns null when the Word load fails; parameters[0] is read unconditionally, so
                // callers must pass at least one parameter.
                using (WordDoc word = new WordDoc(docx))
                    return word.Load() ? new WordDocConverter().Convert<T1>(word, false, parameters[0]) : null;
            }
            finally
            {
                // Runs after the using block has disposed the WordDoc, and removes the saved .docx
                // with the folder.
                Directory.Delete(dir, true);
            }
        }

        #endregion
    }
}
