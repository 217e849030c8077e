/*
 * Drives Visio through COM to open a drawing, save it or print it to an image file. Constructors
 * record their application in a static list, once per document using it, and QuitAllInstances
 * quits that list in one pass. Dispose closes the loaded document and drops its application from
 * the list; the last document using the application quits it and releases the COM object. Load
 * has to fill Document before IsEmpty, Save or the close step in Dispose can use it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Visio = Microsoft.Office.Interop.Visio;
using DocOrg;

namespace OfficeOrg
{
    public sealed class VisioDoc : Document
    {
        /// <summary>
        /// Holds Visio applications rather than VisioDoc objects, so the registry can quit them
        /// without going through the wrappers.
        /// </summary>
        static List<Visio.Application> applInstaces { get; set; }
        public static void QuitAllInstances()
        {
            object Nothing = Type.Missing;
            // Quit is called directly on each registered application, once even when clones share
            // it; nothing is removed inside the loop, so the live list is iterated as is.
            foreach (var inst in applInstaces.Distinct()) ((Visio.IVApplication)inst).Quit();
            applInstaces.Clear();
        }

        static VisioDoc()
        {
            applInstaces = new List<Visio.Application>();
        }

        /// <summary>
        /// Leaves Visible at the application's own default.
        /// </summary>
        public VisioDoc()
            : base()
        {
            Application = new Visio.ApplicationClass();
            applInstaces.Add(this.Application);
        }
        public VisioDoc(string path, bool isVisible)
            : base(path)
        {
            Application = new Visio.ApplicationClass();
            ((Visio.IVApplication)Application).Visible = isVisible;
            applInstaces.Add(this.Application);
        }
        public VisioDoc(string path)
            :this(path,false)
        {
             
        }
        /// <summary>
        /// Shares the source's Application and registers it again, so the list holds that
        /// application once per document using it.
        /// </summary>
        public VisioDoc(VisioDoc doc)
            : base(doc)
        {
            this.Application = doc.Application;
            applInstaces.Add(this.Application);
        }
        public Visio.Application Application { get; private set; }
        public Visio.Document Document { get; private set; }
        public bool Visible
        {
            get
            {
                return Application.Visible;
            }
            set
            {
                Application.Visible = value;
            }
        }

        public override bool IsEmpty
        {
            get
            {
                // A document with no pages counts as empty; Document must already be loaded.
                return Document.Pages.Count == 0;
            }
        }
        public override Document Clone()
        {
            return new VisioDoc(this);
        }
        public override bool Load()
        {
            object Nothing = Type.Missing;

            // Only an existing file is opened; otherwise Document keeps whatever it held, and
            // base.Load still runs.
            if (File.Exists(Path))
            {
                Document = Application.Documents.Open(Path);
            }

            return base.Load();
        }
        public override void Dispose()
        {
            object Nothing = Type.Missing;
            // Closes the document only after a successful load, and only while its application is
            // listed: QuitAllInstances has quit the others, and their documents with them.
            if (IsLoaded && Document != null && applInstaces.Contains(this.Application))
            {
                ((Visio.IVDocument)Document).Close();
            }
            // The last document using the application quits and releases it.
            if (applInstaces.Remove(this.Application) && !applInstaces.Contains(this.Application))
            {
                ((Visio.IVApplication)Application).Quit();
                if (Marshal.IsComObject(Application)) Marshal.ReleaseComObject(Application);
            }
            base.Dispose();
        }

        public static bool IsSupportedFormat(string path)
        {
            List<string> ext = new List<string>(new string[] { ".vsd", ".vss", ".vst", ".vdx", ".vsx", ".vtx" });
            return ext.Contains(System.IO.Path.GetExtension(path).ToLower());
        }
        public override void Save(string path)
        {
            switch (System.IO.Path.GetExtension(path).ToLower())
            {
                case ".tif":
                case ".tiff":
                    {
                        object missing = System.Type.Missing;

                        // In order: print all pages, page range 0 to 0, no scaling to paper, the
                        // image writer printer, PrintToFile true, the output path, one copy, no
                        // collation, and no colour-as-black.
                        Document.PrintOut(Visio.VisPrintOutRange.visPrintAll,
                    0,
                    0,
                    false,
                    "Microsoft Office Document Image Writer",
                    true,
                    path,
                    1,
                    false,
                    false
                    );
                        // Returning here skips base.Save, which the SaveAs path does reach.
                        return;
                    }
                default:
                    {
                        // Every other extension, including ones that IsSupportedFormat rejects,
                        // goes to SaveAs with the path unchanged.
                        Document.SaveAs(path);
                        break;
                    }
            }

            base.Save(path);
        }
        
        public static string FilterString { get { return "*.vsd;*.vss;*.vst;*.vdx;*.vsx;*.vtx"; } }
        /// <summary>
        /// Get Visio files filter description
        /// </summary>
        public static string FilterDescription { get { return "Visio files"; } }
        /// <summary>
        /// Gets a value that indicates whether Visio is installed on this machine.
        /// </summary>
        public static bool IsInstalled { get { return OfficeInfo.IsInstalled(OfficeComponent.Visio); } }
    }
}
