// Stand-in for the OneNote interop assembly (Microsoft.Office.Interop.OneNote.dll): only the members
// OfficeOrg's OneNoteDoc calls. Nothing served reads OneNote's own files (.one, .onepkg): OpenHierarchy only
// records the file, and Publish hands it to LibreOffice (see ../LibreOffice.cs), so the stand-in passes through
// a file LibreOffice can read and fails, with an IOException, on a real OneNote section. Cannot: EMF output.
using System;
using System.Collections.Generic;
using OfficeStandIn;

namespace Microsoft.Office.Interop.OneNote
{
    public enum CreateFileType { cftNone = 0, cftNotebook = 1, cftFolder = 2, cftSection = 3 }

    public enum PublishFormat { pfOneNote = 0, pfOneNotePackage = 1, pfMHTML = 2, pfPDF = 3, pfXPS = 4, pfWord = 5, pfEMF = 6, pfHTML = 7 }

    public class Application
    {
        readonly Dictionary<string, string> hierarchy = new Dictionary<string, string>();

        /// <summary>Gives the file at bstrPath an ID for Publish.</summary>
        public void OpenHierarchy(string bstrPath, string bstrRelativeToObjectID, out string pbstrObjectID, CreateFileType cftIfNotExist = CreateFileType.cftNone)
        {
            pbstrObjectID = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            hierarchy[pbstrObjectID] = bstrPath;
        }

        public void Publish(string bstrHierarchyID, string bstrTargetFilePath, PublishFormat pfPublishFormat = PublishFormat.pfOneNote, string bstrCLSIDofExporter = "")
        {
            string source = hierarchy[bstrHierarchyID];
            switch (pfPublishFormat)
            {
                case PublishFormat.pfWord: LibreOffice.Convert(source, bstrTargetFilePath, "docx:MS Word 2007 XML"); break;
                case PublishFormat.pfPDF: LibreOffice.Convert(source, bstrTargetFilePath, "pdf"); break;
                case PublishFormat.pfHTML: LibreOffice.Convert(source, bstrTargetFilePath, "html"); break;
                case PublishFormat.pfMHTML: LibreOffice.SaveWebArchive(source, bstrTargetFilePath); break;
                default: throw new NotSupportedException("The OneNote stand-in cannot publish as " + pfPublishFormat + ".");
            }
        }
    }

    public class ApplicationClass : Application
    {
    }
}
