/*
 * The selection a DrawBox draws by default: a small square on each handle of the shape, the same
 * size at any zoom.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DrawLib
{
    public sealed class DrawHandleSelectionStyle : DrawSelectionStyle
    {
        const float HandleSize = 6;

        public override void Draw(Graphics g, DrawObject drawObj)
        {
            PointF[] points = drawObj.HandlePoints;
            using (Matrix matrix = g.Transform)
                matrix.TransformPoints(points);
            GraphicsState state = g.Save();
            g.ResetTransform();
            foreach (PointF point in points)
            {
                RectangleF handle = new RectangleF(point.X - HandleSize / 2, point.Y - HandleSize / 2, HandleSize, HandleSize);
                g.FillRectangle(Brushes.White, handle);
                g.DrawRectangle(Pens.Black, handle.X, handle.Y, handle.Width, handle.Height);
            }
            g.Restore(state);
        }
    }
}
