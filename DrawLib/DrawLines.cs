/*
 * Keeps a polyline of handle points and rebuilds its GraphicsPath whenever the points or the
 * closed flag change. One point is drawn as a small filled dot, two points as a single line, and
 * three or more as an open line strip or a closed polygon, depending on IsClosed. Add, RemoveAt
 * with isPathChange set, SetHandlePoint and the IsClosed setter each apply this same rule.
 * IsClosed is also written and read back by the serialization pair.
 */
using System;
using System.Runtime.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using MathLib;

namespace DrawLib {
	[Serializable]
	public sealed class DrawLines : DrawObject {

		/// <summary>
		/// Decides between AddLines and AddPolygon, but only once there are three or more points.
		/// </summary>
		private bool isClosed;

		public DrawLines():
				base() {
		}

		public DrawLines(DrawLines drawLines):
				base(drawLines) {
			this.isClosed = drawLines.isClosed;
		}

		/// <summary>
		/// Deserialization constructor; it reads the "IsClosed" entry that GetObjectData writes.
		/// </summary>
		private DrawLines(SerializationInfo info, StreamingContext context):
				base(info, context) {
			this.isClosed = info.GetBoolean("IsClosed");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("IsClosed", this.IsClosed);
		}

		public override DrawObject Clone() {
			return new DrawLines(this);
		}

		public bool IsClosed {
			get {
				return this.isClosed;
			}
			set {
				// Setting the value it already has returns early and leaves the path untouched;
				// with no points, only the flag changes.
				if (this.IsClosed == value)
					return;
				this.isClosed = value;
				if (this.handlePoints.Count > 0) {
					this.GraphicsPath.Reset();
					if (this.handlePoints.Count == 1) {
						this.Filled = true;
						// The dot is an ellipse whose top-left corner is the point: a pen width of
						// 1 gives a 2x2 dot, and a width of 3 gives a 3x3 dot.
						this.GraphicsPath.AddEllipse(new RectangleF(this.handlePoints[0], new SizeF((this.Pen.Width == 1) ? 2 : this.Pen.Width, (this.Pen.Width == 1) ? 2 : this.Pen.Width)));
					}
					else {
						this.Filled = false;
						if (this.handlePoints.Count == 2)
							this.GraphicsPath.AddLine(this.handlePoints[0], this.handlePoints[1]);
						else {
							if (!this.IsClosed) {
								this.GraphicsPath.AddLines(this.handlePoints.ToArray());
							}
							else {
								this.GraphicsPath.AddPolygon(this.handlePoints.ToArray());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The first point becomes a filled dot. Each later point clears the fill and redraws the
		/// path from the whole point list.
		/// </summary>
		public void Add(PointF point) {
			if (this.handlePoints.Count == 0) {
				this.Filled = true;
				this.GraphicsPath.Reset();
				this.GraphicsPath.AddEllipse(new RectangleF(point, new SizeF((this.Pen.Width == 1) ? 2 : this.Pen.Width, (this.Pen.Width == 1) ? 2 : this.Pen.Width)));
				this.handlePoints.Add(point);
			}
			else {
				this.Filled = false;
				this.handlePoints.Add(point);
				this.GraphicsPath.Reset();
				if (this.handlePoints.Count == 2)
					this.GraphicsPath.AddLine(this.handlePoints[0], this.handlePoints[1]);
				else {
					if (!this.IsClosed) {
						this.GraphicsPath.AddLines(this.handlePoints.ToArray());
					}
					else {
						this.GraphicsPath.AddPolygon(this.handlePoints.ToArray());
					}
				}
			}
		}

		/// <summary>
		/// Only the first matching point is removed, and since isPathChange is false the path still
		/// shows it until it is rebuilt.
		/// </summary>
		public void Remove(PointF point) {
			int Index = this.handlePoints.IndexOf(point);
			if (Index >= 0)
				this.RemoveAt(Index, false);
		}

		/// <summary>
		/// Pass true to redraw right away; false drops the point without touching GraphicsPath.
		/// </summary>
		public void RemoveAt(int index, bool isPathChange) {
			this.handlePoints.RemoveAt(index);
			if (isPathChange) {
				this.GraphicsPath.Reset();
				// When the last point is removed, the path stays empty after Reset.
				if (this.handlePoints.Count > 0) {
					if (this.handlePoints.Count == 1) {
						this.Filled = true;
						this.GraphicsPath.AddEllipse(new RectangleF(this.handlePoints[0], new SizeF((this.Pen.Width == 1) ? 2 : this.Pen.Width, (this.Pen.Width == 1) ? 2 : this.Pen.Width)));
					}
					else {
						this.Filled = false;
						if (this.handlePoints.Count == 2)
							this.GraphicsPath.AddLine(this.handlePoints[0], this.handlePoints[1]);
						else {
							if (!this.IsClosed) {
								this.GraphicsPath.AddLines(this.handlePoints.ToArray());
							}
							else {
								this.GraphicsPath.AddPolygon(this.handlePoints.ToArray());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces the point at index and redraws using the same one-point, two-point and
		/// many-point rule as Add.
		/// </summary>
		public override void SetHandlePoint(int index, PointF point) {
			this.handlePoints[index] = point;
			if (this.handlePoints.Count == 1) {
				this.Filled = true;
				this.GraphicsPath.Reset();
				this.GraphicsPath.AddEllipse(new RectangleF(point, new SizeF((this.Pen.Width == 1) ? 2 : this.Pen.Width, (this.Pen.Width == 1) ? 2 : this.Pen.Width)));
			}
			else {
				this.Filled = false;
				this.GraphicsPath.Reset();
				if (this.handlePoints.Count == 2)
					this.GraphicsPath.AddLine(this.handlePoints[0], this.handlePoints[1]);
				else {
					if (!this.IsClosed) {
						this.GraphicsPath.AddLines(this.handlePoints.ToArray());
					}
					else {
						this.GraphicsPath.AddPolygon(this.handlePoints.ToArray());
					}
				}
			}
		}

	}

}
