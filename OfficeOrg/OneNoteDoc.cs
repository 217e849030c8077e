/*
 * Wraps a OneNote application object as a DocOrg.Document so a .one or .onepkg file can be opened
 * and published in Word, PDF or EMF form. Each new document creates its own application object,
 * while a clone shares its source's application and section ID. The static list holds one entry
 * per document using an application, and only the last disposed entry releases the COM object.
 * Load has to run before Save, because Save publishes by the hierarchy ID that Load got from
 * OpenHierarchy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Microsoft.Office.Interop.OneNote;


namespace OfficeOrg
{
    public sealed class OneNoteDoc : DocOrg.Document
    {

        /// <summary>
        /// The application of every live document, a shared one once per document using it.
        /// </summary>
        static readonly List<Microsoft.Office.Interop.OneNote.Application> applInstaces = new List<Microsoft.Office.Interop.OneNote.Application>();

        public OneNoteDoc()
        {
            this.Application = new Microsoft.Office.Interop.OneNote.ApplicationClass();
            applInstaces.Add(this.Application);
        }

        public OneNoteDoc(string path)
            : base(path)
        {
            this.Application = new Microsoft.Office.Interop.OneNote.ApplicationClass();
            applInstaces.Add(this.Application);
        }

        public OneNoteDoc(OneNoteDoc doc)
            : base(doc)
        {
            // The clone adds a second list entry for the same application instead of making a new
            // one, so that application is released only after both documents are disposed.
            this.Application = doc.Application;
            this.sectionID = doc.sectionID;
            applInstaces.Add(this.Application);
        }

        public Microsoft.Office.Interop.OneNote.Application Application { get; private set; }

        string sectionID;

        public override bool IsEmpty
        {
            // Always false, whatever has been loaded.
            get { return false; }
        }

        public override DocOrg.Document Clone()
        {
            return new OneNoteDoc(this);
        }

        public override bool Load()
        {
            if (File.Exists(this.Path))
            {
                // OpenHierarchy returns the opened item's hierarchy ID in sectionID; without a
                // file at Path, sectionID stays null unless it was copied from a cloned document.
                this.Application.OpenHierarchy(this.Path, string.Empty, out sectionID);
            }


            return base.Load();
        }


        public override void Dispose()
        {
            // The last document using the application releases it.
            if (applInstaces.Remove(this.Application) && !applInstaces.Contains(this.Application))
            {
                // Runs only when the removed entry was the application's last one, so a clone and
                // its source never release the same object twice.
                if (System.Runtime.InteropServices.Marshal.IsComObject(this.Application)) System.Runtime.InteropServices.Marshal.ReleaseComObject(this.Application);
            }
            base.Dispose();
        }

        public static bool IsSupportedFormat(string path)
        {
            List<string> ext = new List<string>(new string[] { ".one", ".onepkg" });
            // ToLower makes the match case-insensitive, so "Notes.ONE" yields ".one" and is
            // accepted.
            return ext.Contains(System.IO.Path.GetExtension(path).ToLower());
        }

        public override void Save(string path)
        {
            // OneNote's own extensions write nothing here, and any extension not listed also
            // publishes nothing; base.Save runs in every case.
            switch (System.IO.Path.GetExtension(path).ToLower())
            {
                case ".one":
                case ".onepkg":
                    break;

                case ".doc":
                // .doc and .docx both publish in the same Word format, whichever extension the
                // path carries.
                case ".docx":
                    this.Application.Publish(sectionID, path, PublishFormat.pfWord, null);
                    break;

                case ".pdf":
                    this.Application.Publish(sectionID, path, PublishFormat.pfPDF, null);
                    break;

                case ".emf":
                    this.Application.Publish(sectionID, path, PublishFormat.pfEMF, null);
                    break;
            }
            base.Save(path);
        }

        public static string FilterString
        {
            get { return "*.one;*.onepkg"; }
        }

        public static string FilterDescription
        {
            get { return "OneNote files"; }
        }

        public static bool IsInstalled
        {
            get { return OfficeInfo.IsInstalled(OfficeComponent.OneNote); }
        }
    }
}
