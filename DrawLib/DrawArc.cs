/*
 * Keeps an elliptical arc inside a rectangle, set by a start angle and a sweep angle in degrees,
 * the units GraphicsPath.AddArc takes. Each change of an angle or of Bounds clears GraphicsPath
 * and adds the arc again over the unrotated Rectangle. When Rotation is not zero, it then turns
 * the path about RotationCenter. Bounds also keeps four corner handle points, turned the same way,
 * and reads its value back from them. Cloning and serialization carry the two angles along with
 * the base state.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Drawing.Drawing2D;

namespace DrawLib
{
	/// <summary>
	/// Summary description for DrawArc.
	/// </summary>
	[Serializable]
	public class DrawArc : DrawRectangle
	{
		private float startAngle;
		private float sweepAngle;
		/// <summary>
		/// Only stores the angles; this constructor adds no arc to the path.
		/// </summary>
		public DrawArc(float startAngle, float sweepAngle) : base()
		{
			this.startAngle = startAngle;
			this.sweepAngle = sweepAngle;
		}
		public DrawArc(Rectangle rectangle, float startAngle, float sweepAngle) : base(rectangle)
		{
			this.startAngle = startAngle;
			this.sweepAngle = sweepAngle;
			// Runs after the angles are stored, because the Bounds setter builds the arc from
			// them.
			this.Bounds = rectangle;
		}
		public DrawArc(RectangleF rectangle, float startAngle, float sweepAngle) : base(rectangle)
		{
			this.startAngle = startAngle;
			this.sweepAngle = sweepAngle;
			this.Bounds = rectangle;
		}
		public DrawArc(DrawArc drawArc) : base(drawArc)
		{
			this.startAngle = drawArc.StartAngle;
			this.sweepAngle = drawArc.SweepAngle;
		}
		protected DrawArc(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			this.startAngle = info.GetSingle("StartAngle");
			this.sweepAngle = info.GetSingle("SweepAngle");
		}
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("StartAngle", this.StartAngle);
			info.AddValue("SweepAngle", this.SweepAngle);
		}

		public override DrawObject Clone () {
			return new DrawArc(this);
		}
		public float StartAngle {
			get{
				return this.startAngle;
			}
			set{
				// An unchanged angle returns early and skips the path rebuild.
				if (this.startAngle == value)
					return;
				this.startAngle = value;
				GraphicsPath.Reset();
				// Builds from Rectangle, the box before rotation, so the single turn below is the
				// only one applied.
				GraphicsPath.AddArc(this.Rectangle, this.StartAngle, this.SweepAngle);
				if (Rotation!=0f) {
					using(Matrix matrix = new Matrix()) {
						matrix.RotateAt(Rotation, RotationCenter);
						GraphicsPath.Transform(matrix);
					}
				}
			}
		}
		public float SweepAngle {
			get{
				return this.sweepAngle;
			}
			set{
				if (this.sweepAngle == value)
					return;
				this.sweepAngle = value;
				GraphicsPath.Reset();
				GraphicsPath.AddArc(this.Rectangle, this.StartAngle, this.SweepAngle);
				if (Rotation!=0f) {
					using(Matrix matrix = new Matrix()) {
						matrix.RotateAt(Rotation, RotationCenter);
						GraphicsPath.Transform(matrix);
					}
				}
			}
		}
		/// <summary>
		/// Axis-aligned box around the handle points, which may be turned corners: for (0,10),
		/// (10,0), (20,10) and (10,20) it gives left 0, top 0, right 20 and bottom 20. At least one
		/// handle point must exist.
		/// </summary>
		public override RectangleF Bounds {
			get{
				float left, right, top, bottom;
				left = this.handlePoints[0].X;
				right = this.handlePoints[0].X;
				top = this.handlePoints[0].Y;
				bottom = this.handlePoints[0].Y;
			
				for (int i = 1; i < this.handlePoints.Count; i++) {
					if (this.handlePoints[i].X < left) {
						left = this.handlePoints[i].X;
					} else if (this.handlePoints[i].X > right) {
						right = this.handlePoints[i].X;
					}
					if (this.handlePoints[i].Y < top) {
						top = this.handlePoints[i].Y;
					} else if (this.handlePoints[i].Y > bottom) {
						bottom = this.handlePoints[i].Y;
					}
				}
				return RectangleF.FromLTRB(left, top, right, bottom);
			}
			set{
				// An empty rectangle, or one with zero width or height, is ignored and leaves the
				// path, Rectangle and the handles unchanged.
				if (value.IsEmpty || value.Size.Width == 0 || value.Size.Height == 0) 
					return;
				GraphicsPath.Reset();
				GraphicsPath.AddArc(value, this.StartAngle, this.SweepAngle);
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
				// One matrix turns both the arc and the four corners, so the handles stay on the
				// outline; the corners pass through a temporary path and are read back turned from
				// PathPoints.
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
