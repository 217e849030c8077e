/*
 * Drives Word through COM so a document can be opened, saved in several formats or printed to an
 * image file, given pictures, and page-counted. Each constructor starts or shares a Word
 * application, captions it with this instance's ID and records the instance in a static registry.
 * Load must run before the Document-based members, because it is what fills Document. Dispose
 * closes the document without saving and leaves the registry; the last instance using the
 * application quits and releases it, then closes the process found by title. QuitAllInstances
 * walks the registry to dispose every instance at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Word = Microsoft.Office.Interop.Word;
using DocOrg;
using ToolkitLib;

namespace OfficeOrg
{
    public sealed class WordDoc : Document
    {
        /// <summary>
        /// Registry of every live WordDoc, shared by all instances; constructors add to it and
        /// Dispose removes from it.
        /// </summary>
        static List<WordDoc> applInstaces { get; set; }
        public static void QuitAllInstances()
        {
            object Nothing = Type.Missing;
            // Iterates over a copy because each Dispose removes its own instance from
            // applInstaces, which would otherwise change the list during enumeration.
            foreach (var inst in applInstaces.ToList()) inst.Dispose();
            applInstaces.Clear();
        }

        static WordDoc()
        {
            applInstaces = new List<WordDoc>();
        }
        public WordDoc(bool isVisible)
            : base()
        {
            // Starts a new Word application object for this instance alone, unlike the copy
            // constructor.
            Application = new Word.ApplicationClass();
            Application.Visible = isVisible;
            // Dispose passes Title plus ID to CloseProcessByTitle, so this caption is what ties
            // the instance to its window.
            this.Application.Caption = this.ID;
            applInstaces.Add(this);
        }
        public WordDoc(string path, bool isVisible)
            : base(path)
        {
            Application = new Word.ApplicationClass();
            Application.Visible = isVisible;
            this.Application.Caption = this.ID;
            applInstaces.Add(this);
        }
        /// <summary>
        /// The path-only form keeps the application invisible.
        /// </summary>
        public WordDoc(string path)
            : this(path, false)
        {

        }
        /// <summary>
        /// Reuses the source's Application instead of starting one and re-captions that shared
        /// application with this.ID; Document stays unset until Load runs on the copy.
        /// </summary>
        public WordDoc(WordDoc doc)
            : base(doc)
        {
            this.Application = doc.Application;
            this.Application.Caption = this.ID;
            applInstaces.Add(this);
        }
        public Word.Application Application { get; private set; }
        public Word.Document Document { get; private set; }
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

        /// <summary>
        /// Always false for Word, whatever the document holds.
        /// </summary>
        public override bool IsEmpty
        {
            get { return false; }
        }

        public override Document Clone()
        {
            return new WordDoc(this);
        }
        /// <summary>
        /// Opens the file at Path and honours ReadOnly, or adds a new blank document when no file
        /// exists there. Any exception from Open returns false before base.Load is reached.
        /// </summary>
        public override bool Load()
        {
            object path=Path;
            object visible=true;
            object readOnly=ReadOnly;
            object Nothing = Type.Missing;
            // A fixed string goes into the PasswordDocument slot, which is the fifth argument of
            // Open, so this overload never uses a caller-supplied password.
            object pwd = "?#nonsense@$";

            if (File.Exists(Path))
            {
                try
                {
                    Document =
                        Application.Documents.Open(ref path, ref Nothing, ref readOnly,
                                                   ref Nothing, ref pwd, ref Nothing,
                                                   ref Nothing, ref Nothing, ref Nothing,
                                                   ref Nothing, ref Nothing, ref visible,
                                                   ref Nothing, ref Nothing, ref Nothing,
                                                   ref Nothing);
                }
                catch 
                {
                    return false;
                }
                
            }
            else
            {
                // The fourth argument of Add is Visible, so a new blank document is created
                // visible too.
                Document = Application.Documents.Add(ref Nothing, ref Nothing, ref Nothing, ref visible);
            }

            return base.Load();
        }
        /// <summary>
        /// Same flow as Load(), except that the caller's password fills the PasswordDocument slot
        /// and base.Load(password) finishes the work.
        /// </summary>
        public override bool Load(string password)
        {
            object path = Path;
            object visible = true;
            object readOnly = ReadOnly;
            object Nothing = Type.Missing;
            object pwd = password;

            if (File.Exists(Path))
            {
                try
                {
                    Document =
                        Application.Documents.Open(ref path, ref Nothing, ref readOnly,
                                                   ref Nothing, ref pwd, ref Nothing,
                                                   ref Nothing, ref Nothing, ref Nothing,
                                                   ref Nothing, ref Nothing, ref visible,
                                                   ref Nothing, ref Nothing, ref Nothing,
                                                   ref Nothing);
                }
                catch
                {
                    return false;
                }

            }
            else
            {
                Document = Application.Documents.Add(ref Nothing, ref Nothing, ref Nothing, ref visible);
            }

            return base.Load(password);
        }
        public override void Dispose()
        {
            object Nothing = Type.Missing;
            // Changes are dropped: an invisible Word would otherwise wait on a save prompt that
            // nobody sees.
            object doNotSave = Word.WdSaveOptions.wdDoNotSaveChanges;
            // The document is closed only when something was loaded and Document was set.
            if (IsLoaded && Document != null)
            {
                ((Word._Document)Document).Close(ref doNotSave, ref Nothing, ref Nothing);
            }
            // Leaves the registry before Quit, so an exception from quitting does not leave this
            // instance listed. The application, shared with clones, is quit only by the last
            // listed instance that uses it, and not again by one that QuitAllInstances disposed.
            if (applInstaces.Remove(this) && !applInstaces.Any(inst => inst.Application == Application))
            {
                ((Word._Application)Application).Quit(ref Nothing, ref Nothing, ref Nothing);
                if (Marshal.IsComObject(Application)) Marshal.ReleaseComObject(Application);

                #region Close Process
                try
                {
                    // Any failure here is swallowed, so Dispose still reaches base.Dispose.
                    ProcessToolkit.CloseProcessByTitle("WINWORD", this.Title + this.ID);
                }
                catch { }
                #endregion
            }

            base.Dispose();
        }
        /// <summary>
        /// Inserts the specified image at the end of the main document or at the current selection.
        /// </summary>
        /// <param name="image">Image to insert.</param>
        /// <param name="toEnd">True to insert at the end of the document; false to insert at the current selection.</param>
        public void AddPicture(Image image, bool toEnd)
        {
            // The image goes through a file in the temp folder because InlineShapes.AddPicture
            // takes a file name; every call reuses the same name and deletes the file afterwards.
            string filename = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "temp.bmp");
            image.Save(filename);

            object missing = System.Type.Missing;
            object wd_story = Word.WdUnits.wdStory;
            object wd_move=Word.WdMovementType.wdMove;
            // EndKey with wdStory and wdMove collapses the selection at the end of the document;
            // when toEnd is false, the picture goes in at the current selection.
            if (toEnd)
            Application.Selection.EndKey(ref wd_story, ref wd_move);

            // The link argument is left missing, so the picture is embedded and the temporary file
            // can be deleted right after.
            Application.Selection.InlineShapes.AddPicture(filename, ref missing, ref missing, ref missing);
            File.Delete(filename);
        }

        public static bool IsSupportedFormat(string path)
        {
            // Matching ignores case, so "Notes.RTF" passes; a path without an extension yields an
            // empty string and fails.
            List<string> ext = new List<string>( new string[] { ".doc", ".docx", ".rtf" });
            return ext.Contains(System.IO.Path.GetExtension(path).ToLower());
        }
        public override void Save(string path)
        {
            object Nothing = Type.Missing;
            object objPath = path;
            object fileFormat = null;
            // Password reaches SaveAs only when it is set; otherwise the Password slot stays
            // missing.
            object pwd = string.IsNullOrEmpty(Password) ? Type.Missing : Password;

            switch (System.IO.Path.GetExtension(path).ToLower())
            {
                case ".tif":
                case ".tiff":
                    {
                        // Image output comes from printing to the document image writer rather
                        // than from SaveAs, and ActivePrinter is changed on the application
                        // itself.
                        Application.ActivePrinter = "Microsoft Office Document Image Writer";
                        object file=path;
                        object objFalse = false;
                        object printToFile = true;
                        // By position, objFalse fills Background and Append, file fills
                        // OutputFileName, and printToFile (true) fills PrintToFile, so the print
                        // lands in the file at path.
                        Document.PrintOut(ref objFalse, ref objFalse, ref Nothing, ref file,
                            ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                            ref Nothing, ref Nothing, ref printToFile, ref Nothing, ref Nothing, 
                            ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing);
                        break;
                    }
                case ".doc":
                case ".docx":
                    {
                        // Each SaveAs branch differs only in the format value placed in fileFormat,
                        // while pwd always sits in the Password slot; .docx takes the XML format.
                        fileFormat = System.IO.Path.GetExtension(path).ToLower() == ".docx" ? Word.WdSaveFormat.wdFormatXMLDocument : Word.WdSaveFormat.wdFormatDocument;
                        Document.SaveAs(ref objPath, ref fileFormat,
                            ref Nothing, ref pwd, ref Nothing, ref Nothing,
                            ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                            ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                            ref Nothing, ref Nothing);
                        break;
                    }
                case ".pdf":
                    { 
                        break; 
                    }
                case ".mht":
                case ".mhtml":
                    {
                        fileFormat = Word.WdSaveFormat.wdFormatWebArchive;
                        Document.SaveAs(ref objPath, ref fileFormat,
                            ref Nothing, ref pwd, ref Nothing, ref Nothing,
                            ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                            ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                            ref Nothing, ref Nothing);
                        break;
                    }
                case ".htm":
                case ".html":
                    {
                        fileFormat = Word.WdSaveFormat.wdFormatHTML;
                        Document.SaveAs(ref objPath, ref fileFormat,
                            ref Nothing, ref pwd, ref Nothing, ref Nothing,
                            ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                            ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                            ref Nothing, ref Nothing);
                        break;
                    }
                case ".rtf":
                    {
                        fileFormat = Word.WdSaveFormat.wdFormatRTF;
                        Document.SaveAs(ref objPath, ref fileFormat,
                              ref Nothing, ref pwd, ref Nothing, ref Nothing,
                              ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                              ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                              ref Nothing, ref Nothing);
                        break;
                    }
                default: break;
            }

            // Every case breaks rather than returns, so base.Save runs for all extensions.
            base.Save(path);
        }
        /// <summary>
        /// Get Word Files filter string
        /// </summary>
        public static string FilterString { get { return "*.doc;*.docx;*.docm;*.dotx;*.dotm;*.dot;*.rtf"; } }
        /// <summary>
        /// Get Word Files filter description
        /// </summary>
        public static string FilterDescription { get { return "Word files"; } }
        /// <summary>
        /// Gets a value that indicates whether Word is installed on this machine.
        /// </summary>
        public static bool IsInstalled { get { return OfficeInfo.IsInstalled(OfficeComponent.Word); } }
        /// <summary>
        /// Needs a loaded Document. The false argument fills IncludeFootnotesAndEndnotes, so those
        /// notes are left out of the page count.
        /// </summary>
        public int GetTotalPages()
        {
            object includeFootnotesAndEndnotes = false;
            return Document.ComputeStatistics(Word.WdStatistic.wdStatisticPages, ref includeFootnotesAndEndnotes);
        }
    }
}
