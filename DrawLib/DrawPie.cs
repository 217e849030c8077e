/*
 * A pie: the arc of DrawArc closed by two radii to the centre of its rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

namespace DrawLib
{
    [Serializable]
    public sealed class DrawPie : DrawArc
    {
        public DrawPie(float startAngle, float sweepAngle)
            : base(startAngle, sweepAngle)
        {
        }

        public DrawPie(DrawPie drawPie)
            : base(drawPie)
        {
        }

        private DrawPie(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override DrawObject Clone()
        {
            return new DrawPie(this);
        }

        public override RectangleF Bounds
        {
            get { return base.Bounds; }
            set
            {
                if (value.IsEmpty || value.Width == 0 || value.Height == 0)
                    return;
                // The arc sets the rectangle and the rotated handles; only the path differs.
                base.Bounds = value;
                GraphicsPath.Reset();
                GraphicsPath.AddPie(value.X, value.Y, value.Width, value.Height, StartAngle, SweepAngle);
                if (Rotation != 0f)
                {
                    using (Matrix matrix = new Matrix())
                    {
                        matrix.RotateAt(Rotation, RotationCenter);
                        GraphicsPath.Transform(matrix);
                    }
                }
            }
        }
    }
}
