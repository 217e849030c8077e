using TextLib;
using DocOrg;
#if DrawLib
	using DrawLib;
#endif

#region TextDocConverter
namespace TextDocConverterLib{
	public class TextDocConverter : DocConverter<TextDoc>{
#region property
		public static string FilterString{
			get{return TextDoc.FilterString;}
		}
		public static string FilterDescription{
			get{return TextDoc.FilterDescription;}
		}
#endregion
	} // TextDocConverter
} // namespace TextDocConverterLib
#endregion
