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
	};
}
