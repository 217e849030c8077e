/*
 * Draws an ellipse that fills its bounding rectangle, with a handle at each of the rectangle's
 * four corners. Setting Bounds is the single place where both the path and the handles are
 * rebuilt, and both are turned by the shape's rotation so they stay lined up when rotated. The
 * rectangle constructors set Bounds after the base constructor runs, so a new ellipse starts with
 * its path and handles built.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

namespace DrawLib
{
    [Serializable]
    public class DrawEllipse : DrawRectangle
    {
        public DrawEllipse()
        {
        }

        public DrawEllipse(Rectangle rectangle)
            : base(rectangle)
        {
            this.Bounds = rectangle;
        }

        public DrawEllipse(RectangleF rectangle)
            : base(rectangle)
        {
            this.Bounds = rectangle;
        }

        public DrawEllipse(DrawEllipse drawEllipse)
            : base(drawEllipse)
        {
        }

        protected DrawEllipse(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public override DrawObject Clone()
        {
            return new DrawEllipse(this);
        }

        public override RectangleF Bounds
        {
            get
            {
                return base.Bounds;
            }
            set
            {
                // An empty rectangle, or one with zero width or height, is ignored. The previous
                // path, rectangle and handles then stay as they were.
                if (!value.IsEmpty && value.Size.Width != 0 && value.Size.Height != 0)
                {
                    this.GraphicsPath.Reset();
                    this.GraphicsPath.AddEllipse(value);

                    this.Rectangle = value;
                    // The corners are read back from Bounds after Rectangle is assigned, so they
                    // come from the stored rectangle rather than from value. They are listed
                    // clockwise starting at the top-left corner.
                    RectangleF rectangle = this.Bounds;
                    PointF[] points = new PointF[] { new PointF(rectangle.Left, rectangle.Top), new PointF(rectangle.Right, rectangle.Top), new PointF(rectangle.Right, rectangle.Bottom), new PointF(rectangle.Left, rectangle.Bottom)};

                    this.handlePoints.Clear();
                    this.handlePoints.AddRange(points);

                    // The path is built axis-aligned above, so it needs rotating here. The handles
                    // are rotated with the same matrix around RotationCenter so they stay on the
                    // ellipse's corners.
                    if (this.Rotation != 0)
                    {
                        using (Matrix matrix = new Matrix())
                        {
                            matrix.RotateAt(this.Rotation, this.RotationCenter);
                            this.GraphicsPath.Transform(matrix);

                            // The corners are put into a temporary path only so they can be
                            // transformed, and PathPoints then returns them in their rotated
                            // positions.
                            using (GraphicsPath graphicsPath = new GraphicsPath())
                            {
                                graphicsPath.AddLines(this.handlePoints.ToArray());
                                graphicsPath.Transform(matrix);

                                this.handlePoints.Clear();
                                this.handlePoints.AddRange(graphicsPath.PathPoints);
                            }
                        }
                    }
                }
            }
        }
    }
}
