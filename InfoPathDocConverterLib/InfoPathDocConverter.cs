using System.IO;
using PdfDocConverterLib;
using PdfOrg;
using DrawLib;
using DocOrg;
using OfficeOrg;

namespace InfoPathDocConverterLib {
/// <summary>
/// Description résumée de InfoPathDocConverter.
/// </summary>
public class InfoPathDocConverter : DocConverter<InfoPathDoc> {
	#region Constantes

	public static string FilterString {
		get {
			return "*.xsn";
		}
	}

	public static string FilterDescription {
		get {
			return "InfoPath files";
		}
	}
	#endregion Constantes

	#region Constructeur
	/// <summary>
	/// Initialise une nouvelle instance de la classe InfoPathDocConverter.
	/// </summary>
	public InfoPathDocConverter() {
	}
	#endregion Constructeur

	/// <summary>
	/// The form is exported as PDF, which the PDF converter turns into pages.
	/// </summary>
	public override T1 Convert<T1>(InfoPathDoc doc, params object[] parameters) {
		string dir = Path.Combine(Path.GetTempPath(), doc.ID);
		Directory.CreateDirectory(dir);
		try {
			string pdf = Path.Combine(dir, doc.Name + ".pdf");
			doc.Save(pdf);
			using (PdfDoc pdfDoc = new PdfDoc(pdf))
				return pdfDoc.Load() ? new PdfDocConverter().Convert<T1>(pdfDoc, parameters) : null;
		} finally {
			Directory.Delete(dir, true);
		}
	}
}
}
