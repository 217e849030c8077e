/*
 * Drives one spreadsheet application per document. Each constructor starts or borrows an
 * application, sets its caption to the document ID and registers the instance in a static list.
 * Load opens the file at Path, or creates a new workbook when no file exists, then hands on to the
 * base class. Save picks an output format from the target extension. Dispose closes the workbook;
 * the last instance using the application quits and releases it, then closes any leftover process
 * whose title carries the ID. QuitAllInstances runs Dispose on every registered instance.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace OfficeOrg
{
    public sealed class ExcelDoc : DocOrg.Document
    {
        /// <summary>
        /// Holds every live instance: each constructor adds one, Dispose removes it, and
        /// QuitAllInstances walks the list.
        /// </summary>
        private static List<ExcelDoc> applInstaces { get; set; }

        public static void QuitAllInstances()
        {
            object missing = Type.Missing;
            // Iterates a copy because each Dispose removes its instance from this list, and
            // changing a List during foreach throws InvalidOperationException.
            foreach (var app in applInstaces.ToList())
            {
                app.Dispose();
            }
            applInstaces.Clear();
        }

        static ExcelDoc()
        {
            applInstaces = new List<ExcelDoc>();
        }

        public ExcelDoc(bool isVisible)
        {
            Application = new Microsoft.Office.Interop.Excel.ApplicationClass();
            Application.Visible = isVisible;
            // The caption is the ID so that Dispose can find this application's process by window
            // title if Quit leaves it running.
            Application.Caption = ID;
            applInstaces.Add(this);
        }

        public ExcelDoc(string path, bool isVisible)
            : base(path)
        {
            Application = new Microsoft.Office.Interop.Excel.ApplicationClass();
            Application.Visible = isVisible;
            Application.Caption = ID;
            applInstaces.Add(this);
        }

        public ExcelDoc(string path)
            : this(path, false)
        {
        }

        /// <summary>
        /// Reuses the source's Application instead of starting a new one, and resets its caption to
        /// this instance's ID. Workbook stays null until Load is called.
        /// </summary>
        public ExcelDoc(ExcelDoc doc)
            : base(doc)
        {
            Application = doc.Application;
            Application.Caption = ID;
            applInstaces.Add(this);
        }

        public Microsoft.Office.Interop.Excel.Application Application { get; private set; }
        public Microsoft.Office.Interop.Excel.Workbook Workbook { get; private set; }

        public bool Visible { get { return Application.Visible; } set { Application.Visible = value; } }
        /// <summary>
        /// Reads Workbook directly, so it throws while Workbook is still null, for example before
        /// Load has run.
        /// </summary>
        public override bool IsEmpty { get { return Workbook.Worksheets.Count == 0; } }
        public override DocOrg.Document Clone()
        {
            return new ExcelDoc(this);
        }
        public override bool Load()
        {
            object missing = Type.Missing;
            if (File.Exists(Path))
            {
                try
                {
                    // Passes a fixed literal as the password argument, unlike Load(string). Any
                    // exception from Open returns false and skips base.Load.
                    Workbook = Application.Workbooks.Open(Path, missing, ReadOnly, missing, "?#nonsense@$", missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            else
            {
                Workbook = Application.Workbooks.Add(missing);
                // Set after Add, so it affects workbooks this application adds later, not the one
                // just created.
                Application.SheetsInNewWorkbook = 1;
            }
            return base.Load();
        }
        public override bool Load(string password)
        {
            object missing = Type.Missing;
            if (File.Exists(Path))
            {
                try
                {
                    // A null or empty password becomes Type.Missing, so Open is called as if no
                    // password were given.
                    Workbook = Application.Workbooks.Open(Path, missing, ReadOnly, missing, string.IsNullOrEmpty(password) ? Type.Missing : password, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            else
            {
                Workbook = Application.Workbooks.Add(missing);
                Application.SheetsInNewWorkbook = 1;
            }
            return base.Load(password);
        }
        public override void Dispose()
        {
            object missing = Type.Missing;
            // The workbook is closed only when loaded, but the application is quit and released
            // even when nothing was loaded, by the last listed instance that uses it (clones share
            // it), and not again by one that QuitAllInstances disposed.
            if (IsLoaded && Workbook != null)
            {
                Workbook.Close(missing, missing, missing);
            }
            if (applInstaces.Remove(this) && !applInstaces.Any(inst => inst.Application == Application))
            {
                Application.Quit();
                if (System.Runtime.InteropServices.Marshal.IsComObject(Application)) System.Runtime.InteropServices.Marshal.ReleaseComObject(Application);
                // Errors from the process lookup are swallowed, so a failed lookup does not stop
                // base.Dispose.
                try
                {
                    ToolkitLib.ProcessToolkit.CloseProcessByTitle("EXCEL", ID);
                }
                catch
                {
                }
            }
            base.Dispose();
        }

        public static bool IsSupportedFormat(string path)
        {
            // The comparison uses the lowercased extension, so "Book.XLSX" passes.
            var suppExt = new List<string>(new string[] { ".xls", ".xlsx" });
            return suppExt.Contains(System.IO.Path.GetExtension(path).ToLower());
        }
        public override void Save(string path)
        {
            var xlFormat = Microsoft.Office.Interop.Excel.XlFileFormat.xlWorkbookNormal;
            // Example: "out.HTML" lowers to ".html" and is saved as xlHtml, while an unlisted
            // extension such as ".csv" keeps the xlWorkbookNormal default.
            switch (System.IO.Path.GetExtension(path).ToLower())
            {
                case ".xls":
                    xlFormat = Microsoft.Office.Interop.Excel.XlFileFormat.xlWorkbookNormal;
                    break;
                case ".xlsx":
                    xlFormat = Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenXMLWorkbook;
                    break;
                case ".txt":
                    xlFormat = Microsoft.Office.Interop.Excel.XlFileFormat.xlTextWindows;
                    break;
                case ".htm":
                case ".html":
                    xlFormat = Microsoft.Office.Interop.Excel.XlFileFormat.xlHtml;
                    break;
                case ".tif":
                case ".tiff":
                    object missing = Type.Missing;
                    // Image output goes through PrintOut to a named printer, with print-to-file on
                    // and path as the output file. It then returns without SaveAs or base.Save.
                    Workbook.PrintOut(missing, missing, missing, missing, "Microsoft Office Document Image Writer", true, missing, path);
                    return;
                default:
                    break;
            }
            // The base Password is reapplied as the open password when it is non-empty, so a
            // protected document stays protected in the new file.
            Workbook.SaveAs(path,
                xlFormat,
                string.IsNullOrEmpty(Password) ? Type.Missing : Password, //Password
                Type.Missing, //WriteResPassword
                Type.Missing, //ReadOnlyRecommended
                Type.Missing, //CreateBackup
                Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, //AccessMode
                Type.Missing, //ConflictResolution
                Type.Missing, //AddToMru
                Type.Missing, //TextCodepage
                Type.Missing, //TextVisualLayout
                Type.Missing); //Local
            base.Save(path);
        }

        /// <summary>
        /// This filter also lists .xlsm and .xlsb, which IsSupportedFormat does not accept.
        /// </summary>
        public static string FilterString { get { return "*.xls;*.xlsx;*.xlsm;*.xlsb"; } }
        public static string FilterDescription { get { return "Excel files"; } }

        public static bool IsEmptySheet(Microsoft.Office.Interop.Excel.Worksheet sheet)
        {
            // UsedRange is relative to its first used cell. A sheet whose only value is in C3 has
            // a 1x1 UsedRange at C3, so Cells[1,1] reads C3, finds it non-empty and returns false.
            if (sheet.Shapes.Count == 0 &&
                sheet.UsedRange.Rows.Count == 1 &&
                sheet.UsedRange.Columns.Count == 1 &&
                string.IsNullOrEmpty(Convert.ToString((sheet.UsedRange.Cells[1, 1] as Microsoft.Office.Interop.Excel.Range).Value2)))
            {
                return true;
            }

            return false;
        }

        public static bool IsInstalled { get { return OfficeInfo.IsInstalled(OfficeComponent.Excel); } }
    }
}
