using System.Drawing;
using System.IO;
using DocOrg;
using OfficeOrg;
using DrawLib;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelDocConverterLib
{
	public class ExcelDocConverter : DocConverter<ExcelDoc>
	{
		public static string FilterString { get { return "*.xls;*.xlsx;*.xlsm;*.xlsb"; } }
		public static string FilterDescription { get { return "Excel files"; } }

		/// <summary>
		/// Parameters: whether Excel is shown while it works, a flag the callers set to false (not used),
		/// the page size, and the HtmlCapture that draws the workbook saved as HTML, cut into pages of that size.
		/// </summary>
		public override T1 Convert<T1>(ExcelDoc doc, params object[] parameters)
		{
			doc.Visible = (bool)parameters[0];
			Size size = (Size)parameters[2];
			HtmlCapture capture = (HtmlCapture)parameters[3];
			DrawDoc drawDoc = new DrawDoc(doc.Path);
			string dir = Path.Combine(Path.GetTempPath(), doc.ID);
			Directory.CreateDirectory(dir);
			try
			{
				string html = Path.Combine(dir, doc.Name + ".html");
				doc.Save(html);
				foreach (Bitmap image in capture.CreateImages(html, size))
					drawDoc.Pages.Add(new DrawPage(new DrawObject[] { new DrawImage(image) }));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
			return drawDoc as T1;
		}
	};
}
