using System.Drawing;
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
		/// <summary>Lays the text out on screen-sized pages: parameters are the font, its size in pixels and the page size.</summary>
		public override T1 Convert<T1>(TextDoc doc, params object[] parameters){
			Font font = (Font)parameters[0];
			float emSize = (float)parameters[1];
			Size size = (Size)parameters[2];
			DrawDoc drawDoc = new DrawDoc(doc.Path);
			string text = doc.Text.ToString();
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (Font measure = new Font(font.FontFamily, emSize, font.Style, GraphicsUnit.Pixel)){
				do{
					int chars, lines;
					g.MeasureString(text, measure, size, null, out chars, out lines);
					DrawPage page = new DrawPage(size, Color.White);
					// A white sheet under the text: the board paints every opened page in its slide colour.
					page.Objects.Add(new DrawRectangle(new Rectangle(Point.Empty, size)){ Filled = true, Pen = new Pen(Color.White) });
					page.Objects.Add(new DrawString(text.Substring(0, chars), (Font)font.Clone(), emSize, new Rectangle(Point.Empty, size), null){ Filled = true });
					drawDoc.Pages.Add(page);
					text = text.Substring(chars);
				} while (text.Length > 0);
			}
			return drawDoc as T1;
		}
	} // TextDocConverter
} // namespace TextDocConverterLib
#endregion
