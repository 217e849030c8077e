/*
 * Keeps a user-drawn curve as an ordered list of handle points and rebuilds its graphics path
 * after every add, remove or move. The point count picks the outline: one point is drawn as a
 * small filled dot, and longer lists are drawn as one open curve. That curve is chained Bezier
 * segments when the count is 3k+1, and a smooth curve through every point otherwise. Adding a
 * point, removing one and moving one all follow the same count rule, so any order of edits gives
 * the same shape for the same points.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

namespace DrawLib
{
    [Serializable]
    public sealed class DrawBezier : DrawObject
    {
        public DrawBezier()
        {
        }

        public DrawBezier(DrawBezier drawBezier)
            : base(drawBezier)
        {
        }

        private DrawBezier(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public override DrawObject Clone()
        {
            return new DrawBezier(this);
        }

        /// <summary>
        /// Branches on the count before adding. A count divisible by 3 becomes 3k+1 after adding,
        /// which is the 1+3n points AddBeziers needs. For example, adding the fourth point turns a
        /// 3-point curve into one Bezier segment, and the fifth point goes back to AddCurve.
        /// </summary>
        public void Add(PointF point)
        {
            if (this.handlePoints.Count == 0)
            {
                this.Filled = true;
                this.handlePoints.Add(point);
                this.GraphicsPath.Reset();
                // The dot's diameter is the pen width, except that a width of 1 is widened to 2.
                this.GraphicsPath.AddEllipse(new RectangleF(point, new SizeF(this.Pen.Width == 1 ? 2 : this.Pen.Width, this.Pen.Width == 1 ? 2 : this.Pen.Width)));
            }
            else if (this.handlePoints.Count % 3 != 0)
            {
                this.Filled = false;
                this.handlePoints.Add(point);
                this.GraphicsPath.Reset();
                this.GraphicsPath.AddCurve(this.handlePoints.ToArray());
            }
            else
            {
                this.Filled = false;
                this.handlePoints.Add(point);
                this.GraphicsPath.Reset();
                this.GraphicsPath.AddBeziers(this.handlePoints.ToArray());
            }
        }

        public void Remove(PointF point)
        {
            // Points match only on exact coordinate equality, and only the first match is removed.
            // A point that is not found leaves the shape unchanged.
            int index = this.handlePoints.IndexOf(point);

            if (index >= 0)
            {
                this.RemoveAt(index);
            }
        }

        public void RemoveAt(int index)
        {
            this.handlePoints.RemoveAt(index);
            this.GraphicsPath.Reset();

            // When the last point is removed, the path stays empty and Filled keeps its previous
            // value.
            if (this.handlePoints.Count == 1)
            {
                this.Filled = true;
                this.GraphicsPath.AddEllipse(new RectangleF(this.handlePoints[0], new SizeF(this.Pen.Width == 1 ? 2 : this.Pen.Width, this.Pen.Width == 1 ? 2 : this.Pen.Width)));
            }
            else if (this.handlePoints.Count > 1)
            {
                this.Filled = false;

                // Tests the count after removal, so 3k+1 points give Beziers, the same rule Add
                // reaches.
                if (this.handlePoints.Count % 3 != 1)
                {
                    this.GraphicsPath.AddCurve(this.handlePoints.ToArray());
                }
                else
                {
                    this.GraphicsPath.AddBeziers(this.handlePoints.ToArray());
                }
            }
        }

        public override void SetHandlePoint(int index, PointF point)
        {
            this.handlePoints[index] = point;

            if (this.handlePoints.Count == 1)
            {
                this.Filled = true;
                this.GraphicsPath.Reset();
                this.GraphicsPath.AddEllipse(new RectangleF(point, new SizeF(this.Pen.Width == 1 ? 2 : this.Pen.Width, this.Pen.Width == 1 ? 2 : this.Pen.Width)));
            }
            else
            {
                this.Filled = false;
                this.GraphicsPath.Reset();

                // Uses the same 3k+1 rule as RemoveAt, because the count does not change when a
                // point is moved.
                if (this.handlePoints.Count % 3 != 1)
                {
                    this.GraphicsPath.AddCurve(this.handlePoints.ToArray());
                }
                else
                {
                    this.GraphicsPath.AddBeziers(this.handlePoints.ToArray());
                }
            }
        }
    }
}
