/*
 * Lays out a text string as glyph outlines in GraphicsPath, fitted to a rectangle by
 * GraphicsPath.AddString. The layout uses the font's family and style, an em size and a
 * StringFormat. Setting the string, font, format or em size clears the path and rebuilds it from
 * the unrotated Rectangle, then turns it about RotationCenter when Rotation is not zero. The
 * Bounds setter also resets the four corner handles. The object owns its Font and StringFormat:
 * the setters and Dispose dispose the ones it holds, and the copy constructor clones them.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Drawing.Drawing2D;

namespace DrawLib
{
	/// <summary>
	/// Summary description for DrawString.
	/// </summary>
	[Serializable]
	public sealed class DrawString : DrawRectangle
	{ 
		private String s; 
		private Font font;
		private StringFormat format;
		private float emSize;

		public float EmSize {
			get{ 
				return this.emSize;
			}
			set{
				// An equal size returns early; the String setter has no such check and always
				// rebuilds.
				if (this.emSize == value)
					return;
				this.emSize = value;
				GraphicsPath.Reset();
				// Font must already be set, since its family and style are read here.
				GraphicsPath.AddString(this.String, this.Font.FontFamily, (int) this.Font.Style,this.EmSize, this.Rectangle, this.Format);
				if (Rotation!=0f) {
					using(Matrix matrix = new Matrix()) {
						matrix.RotateAt(Rotation, RotationCenter);
						GraphicsPath.Transform(matrix);
					}
				}
			}
		}
		public Font Font {
			get{ 
				return this.font;
			}
			set{
				// The old font is disposed before the new one is stored, so a caller must not keep
				// using a font it has replaced.
				if (this.Font != null)
					this.Font.Dispose();
				this.font = value;
				GraphicsPath.Reset();
				GraphicsPath.AddString(this.String, this.Font.FontFamily, (int) this.Font.Style,this.EmSize, this.Rectangle, this.Format);
				if (Rotation!=0f) {
					using(Matrix matrix = new Matrix()) {
						matrix.RotateAt(Rotation, RotationCenter);
						GraphicsPath.Transform(matrix);
					}
				}
			}
		}
		public StringFormat Format {
			get{ 
				return this.format;
			}
			set{
				if (this.Format != null)
					this.Format.Dispose();
				this.format = value;
				GraphicsPath.Reset();
				GraphicsPath.AddString(this.String, this.Font.FontFamily, (int) this.Font.Style,this.EmSize, this.Rectangle, this.Format);
				if (Rotation!=0f) {
					using(Matrix matrix = new Matrix()) {
						matrix.RotateAt(Rotation, RotationCenter);
						GraphicsPath.Transform(matrix);
					}
				}
			}
		}
		public string String {
			get{
				return this.s;
			}
			set{
				this.s = value;
				GraphicsPath.Reset();
				GraphicsPath.AddString(this.String, this.Font.FontFamily, (int) this.Font.Style,this.EmSize, this.Rectangle, this.Format);
				if (Rotation!=0f) {
					using(Matrix matrix = new Matrix()) {
						matrix.RotateAt(Rotation, RotationCenter);
						GraphicsPath.Transform(matrix);
					}
				}
			}
		}
		public DrawString(string s, Font font, float emSize, Rectangle rectangle, StringFormat format)
		{
			// Fields are set directly rather than through the setters, and before Bounds, because
			// the Bounds setter reads String, Font, EmSize and Format to build the path.
			this.font=font;
			this.format=format;
			this.emSize=emSize;
			this.s=s;
			this.Bounds = rectangle;
		}
		public DrawString(String s, Font font, float emSize, RectangleF rectangle, StringFormat format)
		{
			this.font=font;
			this.format=format;
			this.emSize=emSize;
			this.s=s;
			this.Bounds = rectangle;
		}

		public DrawString(DrawString drawString) : base(drawString)
		{
			// Font and format are cloned because each instance disposes its own, in Dispose and in
			// the setters.
			if (drawString.Font != null)
				this.font=(Font) drawString.Font.Clone();
			if (drawString.Format != null)
				this.format=(StringFormat) drawString.Format.Clone();
			this.emSize=drawString.EmSize;
			this.s=drawString.String;		
		}
		private DrawString(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			this.font=(Font) info.GetValue("Font", typeof(Font));
			this.emSize=info.GetSingle("EmSize");
			// Files saved before the format was written have none.
			foreach (SerializationEntry entry in info)
				if (entry.Name == "FormatFlags") {
					this.format=new StringFormat((StringFormatFlags) info.GetInt32("FormatFlags"));
					this.format.Alignment=(StringAlignment) info.GetInt32("FormatAlignment");
					this.format.LineAlignment=(StringAlignment) info.GetInt32("FormatLineAlignment");
					this.format.Trimming=(StringTrimming) info.GetInt32("FormatTrimming");
				}
			// Set through the property last, so the path is rebuilt with the font, em size and
			// format already restored.
			this.String=info.GetString("String");
		}
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("Font", this.Font);
			info.AddValue("EmSize", this.EmSize);
			info.AddValue("String",this.String);
			// The format is optional here, matching the check in the deserializing constructor.
			if (this.Format != null) {
				info.AddValue("FormatFlags", (int) this.Format.FormatFlags);
				info.AddValue("FormatAlignment", (int) this.Format.Alignment);
				info.AddValue("FormatLineAlignment", (int) this.Format.LineAlignment);
				info.AddValue("FormatTrimming", (int) this.Format.Trimming);
			}
		}

		public override DrawObject Clone () {
			return new DrawString(this);
		}

		public override void Dispose()
		{
			if (this.Font != null)
				this.Font.Dispose();
			if (this.Format != null)
				this.Format.Dispose();
			base.Dispose ();
		}
		public override void Draw(Graphics g)
		{
			base.Draw(g);
			// Outlines the text box by joining the handle points with the pen.
			g.DrawPolygon(this.Pen, this.HandlePoints);
		}
		/// <summary>
		/// Gives the same axis-aligned box as DrawArc.Bounds, from the smallest and largest handle
		/// coordinates; it needs at least one handle point.
		/// </summary>
		public override RectangleF Bounds {
			get{
				float left, right, top, bottom;
				left = this.handlePoints[0].X;
				right = this.handlePoints[0].X;
				top = this.handlePoints[0].Y;
				bottom = this.handlePoints[0].Y;
			
				for (int i=1; i<this.handlePoints.Count; i++) {
					if (this.handlePoints[i].X<left){
						left = this.handlePoints[i].X;
					} else if (this.handlePoints[i].X>right){
						right = this.handlePoints[i].X;
					}
					if (this.handlePoints[i].Y<top){
						top = this.handlePoints[i].Y;
					} else if (this.handlePoints[i].Y>bottom){
						bottom = this.handlePoints[i].Y;
					}
				}
				return RectangleF.FromLTRB(left, top, right, bottom);
			}
			set{
				if (value.IsEmpty || value.Size.Width == 0 || value.Size.Height == 0) 
					return;
				GraphicsPath.Reset();
				// The text is laid out in the new rectangle rather than in Rectangle, which is
				// updated on the next line.
				GraphicsPath.AddString(this.String, this.Font.FontFamily, (int) this.Font.Style, this.EmSize, value, this.Format);
				Rectangle = value;
				RectangleF newValue = value;
				PointF[] tmp = 
					new PointF[4]{ 
									 new PointF(newValue.Left, newValue.Top), 
									 new PointF(newValue.Right, newValue.Top), 
									 new PointF(newValue.Right, newValue.Bottom), 
									 new PointF(newValue.Left, newValue.Bottom)};
				this.handlePoints.Clear();
				this.handlePoints.AddRange(tmp);
				// One matrix turns both the glyph outlines and the corner handles; the corners
				// pass through a temporary path and come back turned from PathPoints.
				if (Rotation!=0f) {
					using(Matrix matrix = new Matrix()) {

						matrix.RotateAt(Rotation, RotationCenter);
						GraphicsPath.Transform(matrix);
						using(GraphicsPath tmpPath = new GraphicsPath()) {
							tmpPath.AddLines(this.handlePoints.ToArray());
							tmpPath.Transform(matrix);
							this.handlePoints.Clear();
							this.handlePoints.AddRange(tmpPath.PathPoints);
						}
					}
				}
			}
		}
	}
}
