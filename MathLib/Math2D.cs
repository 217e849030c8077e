/*
 * Converts angles between degrees and radians, rotates points about a centre and sizes about the
 * origin, and measures Euclidean distance. The rotation methods take their angle in radians, and
 * ToRadians converts degrees for them.
 */
using System;
using System.Drawing;

namespace MathLib
{
    public static class Math2D
    {
        public static float ToDegrees(float angle)
        {
            return (angle * 180.0f) / ((float)Math.PI);
        }

        public static float ToRadians(float angle)
        {
            return angle * ((float)Math.PI / 180.0f);
        }

        /// <summary>
        /// Moves the point so the centre becomes the origin, applies the standard rotation matrix,
        /// then moves it back. With Y growing downward, a positive phi appears clockwise.
        /// </summary>
        public static PointF RotateF(PointF point, PointF center, float phi)
        {
            return new PointF((point.X - center.X) * (float)Math.Cos(phi) - (point.Y - center.Y) * (float)Math.Sin(phi)
               + center.X, (point.X - center.X) * (float)Math.Sin(phi) + (point.Y - center.Y)
               * (float)Math.Cos(phi) + center.Y);
        }

        /// <summary>
        /// Treats the size as a vector about the origin, so components can turn negative; (1,0)
        /// rotated by pi/2 gives about (0,1).
        /// </summary>
        public static SizeF RotateF(SizeF size, float angle)
        {
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            return new SizeF(size.Width * cos - size.Height * sin, size.Width * sin + size.Height * cos);
        }

        /// <summary>
        /// The int casts truncate toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
        /// </summary>
        public static Point Rotate(Point point, Point center, float phi)
        {
            return new Point((int)((point.X - center.X) * (float)Math.Cos(phi) - (point.Y - center.Y) * (float)Math.Sin(phi) + center.X),
                (int)((point.X - center.X) * (float)Math.Sin(phi) + (point.Y - center.Y) * (float)Math.Cos(phi) + center.Y));
        }
        /// <summary>
        /// Rounds instead, with Math.Round going half to even, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        public static Point Rotate(PointF point, PointF center, float phi)
        {
            return new Point((int)(
                Math.Round((point.X - center.X) * (float)Math.Cos(phi) - (point.Y - center.Y) * (float)Math.Sin(phi)
                + center.X)), (int)(Math.Round((point.X - center.X) * (float)Math.Sin(phi) + (point.Y - center.Y)
                * (float)Math.Cos(phi) + center.Y)));
        }

        public static double GetDistance(Point p1, Point p2)
        {
            return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
        }
        public static double GetDistance(PointF p1, PointF p2)
        {
            return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
        }
    }
}
