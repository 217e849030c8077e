/*
 * Wraps a Publisher application through COM interop so a .pub file can be opened or created, given
 * pictures and saved as a publication or web page. Each new document starts its own application
 * and a clone shares its source's, with the static list holding one entry per document using an
 * application. Dispose closes the document and, for an application's last entry, quits and
 * releases it. QuitAllInstances quits every listed application at once and empties the list, after
 * which Dispose of those documents skips both the close and the quit. Load has to run before
 * IsEmpty, AddPicture or Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

using Microsoft.Office.Interop.Publisher;


namespace OfficeOrg
{
    public sealed class PublisherDoc : DocOrg.Document
    {
        public PublisherDoc()
        {
            this.Application = new Microsoft.Office.Interop.Publisher.ApplicationClass();
            applInstaces.Add(this.Application);
        }

        public PublisherDoc(string path)
            : base(path)
        {
            this.Application = new Microsoft.Office.Interop.Publisher.ApplicationClass();
            applInstaces.Add(this.Application);
        }

        public PublisherDoc(PublisherDoc doc)
            : base(doc)
        {
            // The clone shares the application but its Document stays null until Load is called on
            // the clone.
            this.Application = doc.Application;
            applInstaces.Add(this.Application);
        }

        public Microsoft.Office.Interop.Publisher.Application Application { get; private set; }

        public Document Document { get; private set; }


        public override bool IsEmpty
        {
            get { return this.Document.Pages.Count == 0; }
        }

        public override DocOrg.Document Clone()
        {
            return new PublisherDoc(this);
        }

        public override bool Load()
        {
            if (File.Exists(this.Path))
            {
                // An existing file is opened; otherwise a new blank publication is made, with
                // pbWizardNone meaning no wizard is applied.
                this.Document = this.Application.Open(this.Path, false, false, Microsoft.Office.Interop.Publisher.PbSaveOptions.pbDoNotSaveChanges);
            }
            else
            {
                this.Document = this.Application.NewDocument(Microsoft.Office.Interop.Publisher.PbWizard.pbWizardNone, 0);

            }

            return base.Load();
        }


        /// <summary>
        /// Set by the static constructor before any instance constructor adds to it.
        /// </summary>
        private static List<Microsoft.Office.Interop.Publisher.Application> applInstaces { get; set; }

        static PublisherDoc()
        {
            applInstaces = new List<Microsoft.Office.Interop.Publisher.Application>();
        }

        public static void QuitAllInstances()
        {
            object missing = Type.Missing;

            // Distinct makes an application shared by several documents receive Quit once, though
            // it is listed once per document.
            foreach (var inst in applInstaces.Distinct())
            {
                inst.Quit();
            }

            // Emptying the list makes later Dispose calls find nothing to remove, so they neither
            // close documents nor quit applications already quit here.
            applInstaces.Clear();
        }

        public override void Dispose()
        {
            object missing = Type.Missing;

            // An application that QuitAllInstances has quit is no longer listed, and its documents
            // went with it.
            if (this.IsLoaded && applInstaces.Contains(this.Application))
            {
                if (this.Document != null)
                {
                    this.Document.Close();
                }
            }

            // The application is listed once per document using it; the last one quits and releases it.
            if (applInstaces.Remove(this.Application) && !applInstaces.Contains(this.Application))
            {
                this.Application.Quit();
                if (System.Runtime.InteropServices.Marshal.IsComObject(this.Application)) System.Runtime.InteropServices.Marshal.ReleaseComObject(this.Application);
            }
            base.Dispose();
        }

        public static bool IsSupportedFormat(string path)
        {
            List<string> ext = new List<string>(new string[] { ".pub" });
            return ext.Contains(System.IO.Path.GetExtension(path).ToLower());
        }

        public void AddPicture(int pageIndex, System.Drawing.Image image)
        {
            // Every call reuses the same temp file name, overwriting the previous one.
            string tempFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "image.jpg");
            image.Save(tempFile);
            // Publisher's Pages collection is indexed from 1, so the first page is pageIndex 1.
            var page = this.Document.Pages[pageIndex];
            // The picture goes at the page's top-left corner, each side capped by the page's side:
            // a 2000 by 1500 image on a 612 by 792 page is placed at 612 by 792.
            page.Shapes.AddPicture(tempFile, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue,
                0, 0, Math.Min(image.Width, page.Width), Math.Min(image.Height, page.Height));
            System.IO.File.Delete(tempFile);
        }

        public override void Save(string path)
        {
            // ".pdf" and any unlisted extension write nothing here, yet base.Save still runs.
            switch (System.IO.Path.GetExtension(path).ToLower())
            {
                case ".pub":
                    this.Document.SaveAs(
                        path,
                        PbFileFormat.pbFilePublication,
                        false);
                    break;
                
                case ".pdf":
                    break;

                
                // .htm and .html both produce the same filtered HTML output.
                case ".htm":
                case ".html":
                    this.Document.SaveAs(
                        path,
                        PbFileFormat.pbFileHTMLFiltered,
                        false);
                    break;

                case ".mht":
                    this.Document.SaveAs(
                        path,
                        PbFileFormat.pbFileWebArchive,
                        false);
                    break;
            }

            base.Save(path);
        }

        public static string FilterString
        {
            get { return "*.pub"; }
        }

        public static string FilterDescription
        {
            get { return "Publisher files"; }
        }

        public static bool IsInstalled
        {
            get { return OfficeInfo.IsInstalled(OfficeComponent.Publisher); }
        }
    }
}
