/*
 * Builds a curve through a list of handle points and picks the path shape from the point count
 * after each edit. One point gives a small filled dot, two give a straight line, and three or more
 * give a cardinal spline, open or closed according to IsClosed. Add, RemoveAt, SetHandlePoint and
 * the IsClosed setter each clear GraphicsPath and rebuild it from all the points. They also set
 * Filled, so that only the dot is filled.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace DrawLib
{
	/// <summary>
	/// Summary description for DrawCurve.
	/// </summary>
	[Serializable]
	public sealed class DrawCurve :  DrawObject
	{
		private bool isClosed;
		public DrawCurve() : base() {}
		public DrawCurve(DrawCurve drawCurve) : base(drawCurve) { this.isClosed = drawCurve.isClosed; }

		private DrawCurve(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			this.isClosed = info.GetBoolean("IsClosed");
		}
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("IsClosed", this.IsClosed);
		}

		public override DrawObject Clone () {
			return new DrawCurve(this);
		}
		public bool IsClosed {
			get{
				return this.isClosed;
			}
			set{
				if (this.IsClosed == value)
					return;
				this.isClosed = value;
				// With no points the path is left as it is, and only the flag changes.
				if (this.handlePoints.Count > 0) 
				{
					GraphicsPath.Reset();
					if (this.handlePoints.Count == 1) 
					{
						this.Filled = true;
						// The dot is 2 by 2 when the pen width is 1, and otherwise a square the
						// size of the pen width. The point is its top-left corner, not its centre:
						// a pen width of 4 at (10,10) covers (10,10) to (14,14).
						GraphicsPath.AddEllipse(new RectangleF(this.handlePoints[0], new SizeF(this.Pen.Width == 1f ? 2f : this.Pen.Width, this.Pen.Width == 1f ? 2f : this.Pen.Width)));
					} 
					else 
					{
						this.Filled = false;
						if (this.handlePoints.Count == 2) 
						{
							GraphicsPath.AddLine(this.handlePoints[0], this.handlePoints[1]);					
						} 
						else
						{
							if (!this.IsClosed) 
								this.GraphicsPath.AddCurve(this.handlePoints.ToArray());
							else 
								this.GraphicsPath.AddClosedCurve(this.handlePoints.ToArray());
						}
					}					
				}
			}
		}
		public void Add(PointF point)
		{
			// The first point starts the dot; each later point switches to the unfilled line or
			// spline.
			if (this.handlePoints.Count == 0) 
			{
				this.Filled = true;
				this.handlePoints.Add(point);
				GraphicsPath.Reset();
				GraphicsPath.AddEllipse(new RectangleF(point, new SizeF(this.Pen.Width == 1f ? 2f : this.Pen.Width, this.Pen.Width == 1f ? 2f : this.Pen.Width)));
			} 
			else 
			{
				this.Filled = false;
				this.handlePoints.Add(point);
				GraphicsPath.Reset();
				if (this.handlePoints.Count == 2) 
				{
					GraphicsPath.AddLine(this.handlePoints[0], this.handlePoints[1]);					
				} 
				else
				{
					if (!this.IsClosed) 
						this.GraphicsPath.AddCurve(this.handlePoints.ToArray());
					else 
						this.GraphicsPath.AddClosedCurve(this.handlePoints.ToArray());
				}
			}	
		}
		public void Remove(PointF point)
		{
			// Only the first point equal to the given one is removed; a point not in the list
			// changes nothing.
			int index = this.handlePoints.IndexOf(point);
			if (index >=0)
				this.RemoveAt(index);
		}
		public void RemoveAt(int index)
		{
			this.handlePoints.RemoveAt(index);
			GraphicsPath.Reset();
			// Removing the last point leaves the path reset and empty, and Filled stays as it was.
			if (this.handlePoints.Count > 0) 
			{
				if (this.handlePoints.Count == 1) 
				{
					this.Filled = true;
					GraphicsPath.AddEllipse(new RectangleF(this.handlePoints[0], new SizeF(this.Pen.Width == 1f ? 2f : this.Pen.Width, this.Pen.Width == 1f ? 2f : this.Pen.Width)));
				} 
				else 
				{
					this.Filled = false;
					if (this.handlePoints.Count == 2) 
					{
						GraphicsPath.AddLine(this.handlePoints[0], this.handlePoints[1]);					
					} 
					else
					{
						if (!this.IsClosed) 
							this.GraphicsPath.AddCurve(this.handlePoints.ToArray());
						else 
							this.GraphicsPath.AddClosedCurve(this.handlePoints.ToArray());
					}
				}					
			}
		}
		public override void SetHandlePoint (int index, PointF point) 
		{
			// The index must already exist; the count does not change, so only the path and Filled
			// are redone.
			this.handlePoints[index] = point;
			if (this.handlePoints.Count == 1) 
			{
				this.Filled = true;
				GraphicsPath.Reset();
				GraphicsPath.AddEllipse(new RectangleF(point, new SizeF(this.Pen.Width == 1f ? 2f : this.Pen.Width, this.Pen.Width == 1f ? 2f : this.Pen.Width)));
			} 
			else 
			{
				this.Filled = false;
				GraphicsPath.Reset();
				// Two points make the straight line the other edits make, closed or not.
				if (!this.IsClosed || this.handlePoints.Count == 2)
					this.GraphicsPath.AddCurve(this.handlePoints.ToArray());
				else 
					this.GraphicsPath.AddClosedCurve(this.handlePoints.ToArray());
			}	
		}
	}
}
