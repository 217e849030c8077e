/*
 * Reads or sets a vector's direction in degrees, where 0 points along negative Y and 90 along
 * positive X, so (0,-1) gives 0 and (1,0) gives 90.
 */
using System;
using System.Drawing;

namespace MathLib
{
    public static class PointExtension
    {
        public static double GetAngle(this PointF pt)
        {
            return Math.Atan2(pt.X, -pt.Y) * 180 / Math.PI;
        }
        public static PointF SetAngle(this PointF pt, double angle)
        {
            double alpha = angle * (Math.PI / 180.0);
            double len = Math.Sqrt(pt.X * pt.X + pt.Y * pt.Y);
            // Rebuilds the vector from its own length, so the length is kept and only the
            // direction changes.
            pt.X = (float)(Math.Sin(alpha) * len);
            pt.Y = -(float)(Math.Cos(alpha) * len);
            return pt;
        }
    }
}
