/*
 * Wraps an InfoPath form as a DocOrg.Document: it opens .xsn files through a COM InfoPath
 * application and can export them to PDF. Every instance registers its application in a shared
 * static list, and clones that reuse an application add it again. Dispose uses that count to close
 * the form and quit the application only for its last user, while QuitAllInstances quits all of
 * them at once.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.InfoPath;
using InfoPath = Microsoft.Office.Interop.InfoPath;
using System.Windows.Forms;
using System.IO;
using Microsoft.Office.Core;
using System.Runtime.InteropServices;
using ToolkitLib;
using System.Xml.Xsl;
using System.Xml.XPath;
#endregion

namespace OfficeOrg
{
    public sealed class InfoPathDoc : DocOrg.Document
    {
        #region Properties

        /// <summary>
        /// Holds one entry per live document, not per application, which is how Dispose tells
        /// whether others still use an application.
        /// </summary>
        static List<InfoPath.Application> applInstaces
        {
            get;
            set;
        }

        #endregion

        #region Static

        public static void QuitAllInstances()
        {
            // Distinct makes an application shared by clones receive Quit once; clearing
            // afterwards leaves later Dispose calls nothing to quit.
            foreach (InfoPath.Application appl in applInstaces.Distinct())
                appl.Quit(false);
            applInstaces.Clear();
        }
        #endregion

        #region Constructor

        static InfoPathDoc()
        {
            applInstaces = new List<InfoPath.Application>();
        }

        public InfoPathDoc()
        {
            Application = new InfoPath.Application();
            applInstaces.Add(Application);
        }

        public InfoPathDoc(string path)
            : base(path)
        {
            Application = new InfoPath.Application();
            applInstaces.Add(Application);
        }

        /// <summary>
        /// Shares the source's application and open form instead of starting a new application, so
        /// both documents rely on the counting in Dispose.
        /// </summary>
        public InfoPathDoc(InfoPathDoc doc)
            : base(doc)
        {
            Application = doc.Application;
            Document = doc.Document;
            applInstaces.Add(Application);
        }
        #endregion

        #region Interface Properties

        public InfoPath.Application Application
        {
            get;
            private set;
        }

        public InfoPath.XDocument Document
        {
            get;
            private set;
        }

        public override bool IsEmpty
        {
            get
            {
                // Counts forms open in the whole application, which clones share, not only this
                // document's form.
                return (Application.XDocuments.Count == 0);
            }
        }
        #endregion

        #region Interface Methods

        public override DocOrg.Document Clone()
        {
            return new InfoPathDoc(this);
        }

        public override bool Load()
        {
            if (File.Exists(Path))
            {
                // If the file is missing, Document stays null and base.Load still decides the
                // result.
                Document = Application.XDocuments.Open(Path, 2);
            }
            return base.Load();
        }

        public override void Dispose()
        {
            // An application that QuitAllInstances has quit is no longer listed, and its forms
            // went with it; one shared with clones is listed once per document using it, and the
            // last of them closes the form they share.
            if (IsLoaded && Document != null && applInstaces.Count(appl => appl == Application) == 1)
                Application.XDocuments.Close(0);

            // Remove drops one entry, and the application quits only when none remain: with a
            // clone and its source, the first Dispose leaves one entry, and the second empties the
            // list and quits.
            if (applInstaces.Remove(Application) && !applInstaces.Contains(Application))
            {
                Application.Quit(false);
                if (System.Runtime.InteropServices.Marshal.IsComObject(Application)) System.Runtime.InteropServices.Marshal.ReleaseComObject(Application);
            }
            base.Dispose();
        }

        public static bool IsSupportedFormat(string path)
        {
            List<string> InfoPathExts = new List<string>(new string[] { ".xsn" });
            // Lowercasing lets ".XSN" match; a path without an extension yields an empty string
            // and false.
            return InfoPathExts.Contains(System.IO.Path.GetExtension(path).ToLower());
        }

        public override void Save(string path)
        {
            string ext = System.IO.Path.GetExtension(path).ToLower();
            // Only .pdf triggers an export; any other extension goes straight to base.Save.
            switch (ext)
            {
                case ".pdf":
                    Document.View.Export(path, "PDF");
                    break;
            }
            base.Save(path);
        }
        #endregion

        #region Helper Properties

        public static string FilterString
        {
            get
            {
                return "*.xsn";
            }
        }

        public static string FilterDescription
        {
            get
            {
                return "InfoPath files";
            }
        }
        #endregion

        #region Static Properties

        public static bool IsInstalled
        {
            get
            {
                return OfficeInfo.IsInstalled(OfficeComponent.InfoPath);
            }
        }
        #endregion

    }
}
