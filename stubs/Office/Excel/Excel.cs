// Stand-in for the Excel interop assembly (Microsoft.Office.Interop.Excel.dll): only the members OfficeOrg's
// ExcelDoc calls. Excel's work goes to LibreOffice Calc (see ../LibreOffice.cs): Open reads every sheet's
// cells (a CSV export per sheet), SaveAs converts the file, printing writes a TIFF. A new workbook is one
// empty sheet. Cannot: open password-protected files, count a sheet's shapes (always 0), save a password.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeStandIn;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlWorkbookNormal = -4143, xlHtml = 44, xlTextWindows = 20, xlOpenXMLWorkbook = 51, xlCSV = 6 }

    public enum XlSaveAsAccessMode { xlExclusive = 3, xlNoChange = 1, xlShared = 2 }

    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks();
            SheetsInNewWorkbook = 1;
        }

        public bool Visible { get; set; }
        public string Caption { get; set; }
        public int SheetsInNewWorkbook { get; set; }
        public Workbooks Workbooks { get; private set; }

        public void Quit()
        {
            foreach (Workbook book in Workbooks.ToArray()) book.Close(null, null, null);
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class Workbooks : List<Workbook>
    {
        /// <summary>
        /// Password and the other options are ignored here, so protected files cannot be opened,
        /// unlike Excel, which opens them with Password.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad)
        {
            Workbook book = new Workbook(this) { Source = Filename };
            // One CSV file per sheet (sheet -1: all of them), named "<file>-<sheet>.csv" in sheet order.
            string dir = LibreOffice.ConvertToFolder(Filename, "csv:Text - txt - csv (StarCalc):44,34,76,1,,0,false,true,false,false,false,-1");
            foreach (string csv in Directory.GetFiles(dir).OrderBy(File.GetLastWriteTimeUtc).ThenBy(f => f))
                book.Worksheets.Add(new Worksheet(File.ReadAllLines(csv).Select(l => l.Split(',')).ToArray()));
            Directory.Delete(dir, true);
            base.Add(book);
            return book;
        }

        /// <summary>
        /// Template and SheetsInNewWorkbook are ignored here, so the workbook always has one empty
        /// sheet, unlike Excel, which makes SheetsInNewWorkbook sheets or copies the template.
        /// </summary>
        public Workbook Add(object Template)
        {
            Workbook book = new Workbook(this);
            book.Worksheets.Add(new Worksheet(new string[0][]));
            base.Add(book);
            return book;
        }
    }

    public class Workbook
    {
        readonly Workbooks workbooks;
        /// <summary>The opened file; null for a new workbook.</summary>
        internal string Source;

        internal Workbook(Workbooks workbooks)
        {
            this.workbooks = workbooks;
            Worksheets = new Sheets();
        }

        public Sheets Worksheets { get; private set; }

        string Content()
        {
            if (Source != null) return Source;
            string csv = Path.Combine(LibreOffice.TempFolder(), "Sheet1.csv");
            File.WriteAllText(csv, "");
            return csv;
        }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local)
        {
            string path = (string)Filename;
            switch (FileFormat is XlFileFormat ? (XlFileFormat)FileFormat : XlFileFormat.xlWorkbookNormal)
            {
                case XlFileFormat.xlHtml: LibreOffice.Convert(Content(), path, "html:HTML (StarCalc)"); break;
                case XlFileFormat.xlTextWindows: LibreOffice.Convert(Content(), path, "txt:Text - txt - csv (StarCalc):9,34,76,1"); break;
                case XlFileFormat.xlCSV: LibreOffice.Convert(Content(), path, "csv:Text - txt - csv (StarCalc):44,34,76,1"); break;
                case XlFileFormat.xlOpenXMLWorkbook: LibreOffice.Convert(Content(), path, "xlsx:Calc MS Excel 2007 XML"); break;
                default: LibreOffice.Convert(Content(), path, "xls:MS Excel 97"); break;
            }
        }

        /// <summary>Prints to the file named by PrToFileName (a TIFF, as the document image writer makes).</summary>
        public void PrintOut(object From, object To, object Copies, object Preview, object ActivePrinter, object PrintToFile, object Collate, object PrToFileName)
        {
            // This stub ignores the page range, the copies and the printer, and always writes a
            // TIFF, unlike Excel, which prints to ActivePrinter and writes a file only when
            // PrintToFile is set.
            LibreOffice.PrintToTiff(Content(), (string)PrToFileName);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            // SaveChanges is ignored and nothing is saved, unlike Excel, which saves the workbook
            // when it is true.
            workbooks.Remove(this);
        }
    }

    public class Sheets : List<Worksheet>
    {
        /// <summary>The sheet with the given number (from 1).</summary>
        public new Worksheet this[int Index] { get { return base[Index - 1]; } }
    }

    public class Worksheet
    {
        readonly string[][] cells;

        internal Worksheet(string[][] cells)
        {
            this.cells = cells;
            Shapes = new Shapes();
        }

        public Shapes Shapes { get; private set; }

        /// <summary>The smallest block holding every filled cell (A1 alone on an empty sheet).</summary>
        public Range UsedRange
        {
            get
            {
                var filled = cells.SelectMany((row, r) => row.Select((v, c) => new { r, c, v })).Where(x => x.v.Trim('"').Length > 0).ToList();
                if (filled.Count == 0) return new Range(cells, 0, 0, 1, 1);
                int top = filled.Min(x => x.r), left = filled.Min(x => x.c);
                return new Range(cells, top, left, filled.Max(x => x.r) - top + 1, filled.Max(x => x.c) - left + 1);
            }
        }
    }

    public class Shapes
    {
        /// <summary>
        /// This stub always gives 0, unlike Excel, which counts the sheet's shapes.
        /// </summary>
        public int Count { get { return 0; } }
    }

    public class Range
    {
        readonly string[][] cells;
        readonly int top, left;

        internal Range(string[][] cells, int top, int left, int rows, int columns)
        {
            this.cells = cells;
            this.top = top;
            this.left = left;
            Rows = new Range(rows);
            Columns = new Range(columns);
        }

        Range(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
        public Range Rows { get; private set; }
        public Range Columns { get; private set; }

        /// <summary>The cell at row and column (from 1) of this range.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int r = top + (int)RowIndex - 1, c = left + (int)ColumnIndex - 1;
                string value = r < cells.Length && c < cells[r].Length ? cells[r][c].Trim('"') : null;
                return new Range(new[] { new[] { value ?? "" } }, 0, 0, 1, 1);
            }
        }

        public Range Cells { get { return this; } }

        public object Value2
        {
            // This stub always gives the top-left cell's text, unlike Excel, which gives numbers
            // as double and a block of cells as an array.
            get { string v = cells[top][left]; return v.Length == 0 ? null : v; }
        }
    }
}
