/*
 * A rectangle, and the base of the shapes placed by a rectangle (arc, ellipse, image, string).
 * Rectangle keeps the unrotated rectangle; the path and the four corner handles (top-left,
 * top-right, bottom-right, bottom-left) are turned by Rotation about its centre, as in DrawEllipse.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

namespace DrawLib
{
    [Serializable]
    public class DrawRectangle : DrawObject
    {
        /// <summary>
        /// This constructor sets no rectangle, path or handles itself; they come from the first
        /// Bounds assignment.
        /// </summary>
        public DrawRectangle()
        {
        }

        public DrawRectangle(Rectangle rectangle)
            : this((RectangleF)rectangle)
        {
        }

        public DrawRectangle(RectangleF rectangle)
        {
            // SetRectangle ignores a rectangle with zero width or height, so such an argument
            // leaves the shape unset.
            SetRectangle(rectangle);
        }

        public DrawRectangle(DrawRectangle drawRectangle)
            : base(drawRectangle)
        {
            // Only the unrotated rectangle is copied here; this constructor does not rebuild the
            // path or handles.
            Rectangle = drawRectangle.Rectangle;
        }

        protected DrawRectangle(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The rectangle is read back under the same key that GetObjectData writes.
            Rectangle = (RectangleF)info.GetValue("Rectangle", typeof(RectangleF));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Rectangle", Rectangle);
        }

        public override DrawObject Clone()
        {
            return new DrawRectangle(this);
        }

        /// <summary>
        /// The rectangle before rotation.
        /// </summary>
        public RectangleF Rectangle { get; protected set; }

        public override RectangleF Bounds
        {
            get { return Rectangle; }
            set { SetRectangle(value); }
        }

        void SetRectangle(RectangleF value)
        {
            // A zero-width or zero-height rectangle is ignored and the previous shape stays as it
            // was.
            if (value.IsEmpty || value.Width == 0 || value.Height == 0)
                return;
            // The path and handles are built unrotated first, then turned by the same matrix so
            // they stay matched.
            GraphicsPath.Reset();
            GraphicsPath.AddRectangle(value);
            Rectangle = value;
            handlePoints.Clear();
            // The corners are listed in ring order, so the corner opposite handle i is always (i +
            // 2) % 4.
            handlePoints.AddRange(new PointF[] { new PointF(value.Left, value.Top), new PointF(value.Right, value.Top), new PointF(value.Right, value.Bottom), new PointF(value.Left, value.Bottom) });
            if (Rotation != 0)
            {
                using (Matrix matrix = new Matrix())
                {
                    matrix.RotateAt(Rotation, RotationCenter);
                    GraphicsPath.Transform(matrix);
                    PointF[] points = handlePoints.ToArray();
                    matrix.TransformPoints(points);
                    handlePoints.Clear();
                    handlePoints.AddRange(points);
                }
            }
        }

        /// <summary>
        /// Moves one corner and keeps the opposite one in place; the corners are then renumbered
        /// from the new top-left one.
        /// </summary>
        public override void SetHandlePoint(int index, PointF point)
        {
            // Dragging handle 0 keeps handle 2 fixed, and dragging handle 3 keeps handle 1 fixed.
            PointF[] points = { point, handlePoints[(index + 2) % 4] };
            using (Matrix matrix = new Matrix())
            {
                // Work in the shape's own, unrotated axes.
                matrix.Rotate(-Rotation);
                matrix.TransformPoints(points);
                // Absolute differences let a corner be dragged past its opposite one without a
                // negative size; for example, (10,10) against (4,20) gives a 6×10 size and a
                // centre at (7,15).
                SizeF size = new SizeF(Math.Abs(points[0].X - points[1].X), Math.Abs(points[0].Y - points[1].Y));
                PointF[] center = { new PointF((points[0].X + points[1].X) / 2, (points[0].Y + points[1].Y) / 2) };
                // The inverted matrix takes the centre back to page axes, and the unrotated
                // rectangle is laid around it; SetRectangle then applies the rotation again.
                matrix.Invert();
                matrix.TransformPoints(center);
                // If the drag lines a corner up with its opposite one, the width or height is zero
                // and SetRectangle leaves the shape unchanged.
                Bounds = new RectangleF(center[0].X - size.Width / 2, center[0].Y - size.Height / 2, size.Width, size.Height);
            }
        }

        public override void Translate(float dx, float dy)
        {
            base.Translate(dx, dy);
            // Rectangle is shifted by the same offset as base.Translate, so Bounds keeps following
            // the moved shape.
            Rectangle = new RectangleF(Rectangle.X + dx, Rectangle.Y + dy, Rectangle.Width, Rectangle.Height);
        }

        public override void Scale(float scaleX, float scaleY)
        {
            // The new size scales the current one by the ratio of the new factor to the current
            // one; for example, width 40 at ScaleX 2 becomes 60 at 3. The size and centre are read
            // before base.Scale runs, and the rectangle is rebuilt about the old centre.
            SizeF size = new SizeF(Rectangle.Width * scaleX / ScaleX, Rectangle.Height * scaleY / ScaleY);
            PointF center = RotationCenter;
            base.Scale(scaleX, scaleY);
            Rectangle = new RectangleF(center.X - size.Width / 2, center.Y - size.Height / 2, size.Width, size.Height);
        }
    }
}
