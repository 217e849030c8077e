/*
 * Writes a DrawDoc to a file in the format picked by the target path's extension. Each branch
 * renders every page to an image and passes the images, in page order, to a writer for that
 * format. Office formats go through the OfficeOrg wrappers in the order Load, add pictures, Save.
 * PDF goes through SavePDF. DjVu runs two external tools once per page, and PostScript writes a
 * temporary PDF that Ghostscript then converts. Save returns false for an unhandled extension and
 * true after any handled branch finishes.
 */
using System;
using System.Linq;
using DocOrg;
using DrawLib;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Microsoft.Office.Interop.Publisher;

namespace DocConverterLib
{
    public class DrawDocSaver : DocSaver<DrawDoc>
    {
        /// <summary>
        /// Only the PostScript branch reads parameters; the other branches ignore them.
        /// </summary>
        public override bool Save(DrawDoc doc, string path, params object[] parameters)
        {
            string curDirPath = Path.GetDirectoryName(path);
            string curFileName = Path.GetFileNameWithoutExtension(path);
            string ext = Path.GetExtension(path);
            // The match ignores case because of ToLower. A path with no extension gives an empty
            // string, which falls to default and returns false.
            switch (ext.ToLower())
            {
                case ".doc":
                case ".docx":
                case ".mht":
                case ".mhtml":
                case ".htm":
                case ".html":
                    {
                        using (OfficeOrg.WordDoc docx = new OfficeOrg.WordDoc(false))
                        {
                            docx.Load();

                            for (int i = 0; i < doc.Pages.Count; i++)
                            {

                                // Each page image is disposed right after it is added, so only one
                                // page bitmap is held at a time.
                                using (Image pageImage = doc.Pages[i].ToImage())
                                {
                                    docx.AddPicture(pageImage, true);
                                }
                            }

                            docx.Save(path);
                        }
                    } return true;
                case ".ppt":
                case ".pptx":
                    {
                        using (OfficeOrg.PowerPointDoc docx = new OfficeOrg.PowerPointDoc())
                        {
                            docx.Load();

                            for (int i = 0; i < doc.Pages.Count; i++)
                            {
                                using (Image pageImage = doc.Pages[i].ToImage())
                                {
                                    // Unlike the Word branch, this call also passes the page's
                                    // Bounds.
                                    docx.AddPicture(pageImage, true, doc.Pages[i].Bounds);
                                }          
                            }

                            docx.Save(path);
                        }
                    } return true;
                case ".pub":
                    {
                        using (OfficeOrg.PublisherDoc docx = new OfficeOrg.PublisherDoc())
                        {
                            docx.Load();

                            for (int i = 0; i < doc.Pages.Count; i++)
                            {
                                using (Image pageImage = doc.Pages[i].ToImage())
                                {
                                    // Page numbers here start at 1, so loop index i targets page i
                                    // + 1.
                                    docx.AddPicture(i + 1, pageImage);
                                }

                                // A page is appended after every page except the last, so the next
                                // iteration's page exists. For 3 pages, Add is called twice.
                                if (i < doc.Pages.Count - 1)
                                    docx.Document.Pages.Add(1, docx.Document.Pages.Count);
                            }

                            docx.Save(path);
                        }
                    } return true;
                case ".pdf":
                    {
                        SavePDF(doc, path);
                    } return true;
                case ".djv":
                case ".djvu":
                    {
                        // This one temporary DjVu path is reused for every page. c44 overwrites
                        // it, then djvm reads it.
                        string tempPath = Path.Combine(Path.GetTempPath(), doc.ID + "_temp.djvu");

                        for (int i = 0; i < doc.Pages.Count; i++)
                        {
                            // Temporary images are named from doc.ID and the page index, so for ID
                            // "a", page 2 becomes a_2.jpg in the temp folder.
                            string filename = Path.Combine(Path.GetTempPath(), doc.ID + "_" + i + ".jpg");

                            doc.Pages[i].Save(filename);

                            Process compile = new Process();

                            // c44.exe is expected in the same folder as the executing assembly.
                            string c44Path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "c44.exe");

                            // Stop the process from opening a new window
                            ProcessStartInfo c44Settings = new ProcessStartInfo(c44Path, @"-decibel 48 """ + filename + @""" """ + tempPath + @"""");
                            // Redirecting the streams requires UseShellExecute to be false, which
                            // is set below.
                            c44Settings.RedirectStandardError = true;
                            c44Settings.RedirectStandardOutput = true;
                            c44Settings.RedirectStandardInput = true;
                            c44Settings.UseShellExecute = false;
                            c44Settings.CreateNoWindow = true;

                            // Setup executable and parameters
                            compile.StartInfo = c44Settings;

                            // Go compile
                            compile.Start();
                            // Waiting here ensures the single-page DjVu is fully written before
                            // djvm reads it.
                            compile.WaitForExit();

                            compile = new Process();

                            ProcessStartInfo djvmSettings = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "djvm.exe"));
                            djvmSettings.RedirectStandardError = true;
                            djvmSettings.RedirectStandardOutput = true;
                            djvmSettings.RedirectStandardInput = true;
                            djvmSettings.UseShellExecute = false;
                            djvmSettings.CreateNoWindow = true;
                            // The first page uses -c to create the output file from tempPath.
                            // Later pages use -i to insert into that file. With 3 pages the calls
                            // are -c, -i, -i.
                            djvmSettings.Arguments = (i <= 0 ? @"-c """ + path + @""" """ : @"-i """ + path + @""" """) + tempPath + @"""";

                            // Setup executable and parameters
                            compile.StartInfo = djvmSettings;

                            // Go compile
                            compile.Start();
                            compile.WaitForExit();

                            // Each page's image is deleted after its merge. The shared tempPath is
                            // deleted once, after the loop.
                            File.Delete(filename);
                        }

                        File.Delete(tempPath);
                    } return true;
                case ".ps":
                case ".eps":
                    {
                        // The intermediate PDF is named after the target file, so out.ps becomes
                        // out.pdf in the temp folder.
                        string pdfPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(path) + ".pdf");

                        SavePDF(doc, pdfPath);

                        GhostscriptSharp.GhostscriptSettings settings = new GhostscriptSharp.GhostscriptSettings();

                        settings.Device = GhostscriptSharp.Settings.GhostscriptDevices.pswrite;
                        settings.Page.AllPages = true;
                        // parameters[0] and parameters[1] must be boxed ints. Too few parameters
                        // throws IndexOutOfRangeException, and any other type throws
                        // InvalidCastException.
                        settings.Resolution = new Size((int)parameters[0], (int)parameters[1]);
                        settings.Size = new GhostscriptSharp.Settings.GhostscriptPageSize();
                        settings.Size.Native = GhostscriptSharp.Settings.GhostscriptPageSizes.a4;

                        GhostscriptSharp.GhostscriptWrapper.GenerateOutput(pdfPath, path, settings);

                        // The intermediate PDF is removed only after Ghostscript has produced the
                        // output.
                        File.Delete(pdfPath);
                    } return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Used by both the .pdf and PostScript branches. Every page image is added at Point.Empty,
        /// in page order, and the file is saved only after all pages are added.
        /// </summary>
        static void SavePDF(DrawDoc doc, string path)
        {
            using (PdfOrg.PdfDoc docx = new PdfOrg.PdfDoc())
            {
                docx.Load();

                for (int i = 0; i < doc.Pages.Count; i++)
                {
                    using (Image pageImage = doc.Pages[i].ToImage())
                        docx.AddImage(pageImage, Point.Empty);
                }

                docx.Save(path);
            }
        }

        public static string FilterString
        {
            get
            {
                // Descriptions and pattern lists alternate, separated by '|', as a file dialog
                // Filter expects. Several listed extensions, such as .png or .rtf, have no case in
                // Save, so Save returns false for them.
                return "Djvu files|*.djvu;*.djv" +
                       "|Html files|*.htm;*.html;*.shtml;*.xml;*.xhtml;*.xht;*.asp;*.aspx;*.url" +
                       "|Image files|*.bmp;*.dib;*.rle;*.jpeg2000;*.jre;*.jfif;*.jpg;*.jpeg;*.jpe;*.png;*.tiff;*.tif;*.gif;*.ico;*.exif;*.exf;*.emf;*.wmf;*.pcx" +
                       "|Pdf files|*.pdf" +
                       "|Postscript files|*.ps;*.eps" +
                       "|PowerPoint files|*.ppt;*.pptx;*.pptm;*.potx" +
                       "|Publisher files|*.pub" +
                       "|Web archive files|*.mht;*.mhtml" +
                       "|Word files|*.doc;*.docx;*.docm;*.dotx;*.dotm;*.dot;*.rtf";
            }
        }
    }
}
