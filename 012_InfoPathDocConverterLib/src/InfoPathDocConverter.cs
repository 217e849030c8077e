using PdfDocConverterLib;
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
}
}
