/*
 * Base of every shape on a page. A shape keeps its outline in GraphicsPath, in page coordinates,
 * and the points the user can drag in handlePoints. Translate, Rotate and Scale move both with one
 * matrix, so the shapes built on them (lines, curves, rectangles...) stay lined up with their
 * handles. Pen and GraphicsPath are not serializable, so their parts are stored instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

namespace DrawLib
{
    [Serializable]
    public abstract class DrawObject : ISerializable, IDisposable
    {
        /// <summary>
        /// Points the user can drag, in page coordinates.
        /// </summary>
        protected List<PointF> handlePoints = new List<PointF>();

        GraphicsPath graphicsPath = new GraphicsPath();

        protected DrawObject()
        {
            ID = Guid.NewGuid().ToString();
            Pen = new Pen(Color.Black, 1);
            ScaleX = ScaleY = 1;
        }

        /// <summary>
        /// Copies the shape with its own path, handles and pen; the copy gets a new ID.
        /// </summary>
        protected DrawObject(DrawObject drawObject)
            : this()
        {
            graphicsPath = (GraphicsPath)drawObject.graphicsPath.Clone();
            handlePoints.AddRange(drawObject.handlePoints);
            Pen = (Pen)drawObject.Pen.Clone();
            Filled = drawObject.Filled;
            Rotation = drawObject.Rotation;
            ScaleX = drawObject.ScaleX;
            ScaleY = drawObject.ScaleY;
        }

        protected DrawObject(SerializationInfo info, StreamingContext context)
        {
            ID = info.GetString("ID");
            Filled = info.GetBoolean("Filled");
            Rotation = info.GetSingle("Rotation");
            ScaleX = info.GetSingle("ScaleX");
            ScaleY = info.GetSingle("ScaleY");
            Pen = new Pen(Color.FromArgb(info.GetInt32("PenColor")), info.GetSingle("PenWidth"));
            Pen.DashStyle = (DashStyle)info.GetValue("PenDashStyle", typeof(DashStyle));
            PointF[] points = (PointF[])info.GetValue("PathPoints", typeof(PointF[]));
            byte[] types = (byte[])info.GetValue("PathTypes", typeof(byte[]));
            FillMode fillMode = (FillMode)info.GetValue("FillMode", typeof(FillMode));
            graphicsPath = points.Length > 0 ? new GraphicsPath(points, types, fillMode) : new GraphicsPath(fillMode);
            handlePoints.AddRange((PointF[])info.GetValue("HandlePoints", typeof(PointF[])));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ID", ID);
            info.AddValue("Filled", Filled);
            info.AddValue("Rotation", Rotation);
            info.AddValue("ScaleX", ScaleX);
            info.AddValue("ScaleY", ScaleY);
            info.AddValue("PenColor", Pen.Color.ToArgb());
            info.AddValue("PenWidth", Pen.Width);
            info.AddValue("PenDashStyle", Pen.DashStyle);
            bool empty = graphicsPath.PointCount == 0;
            info.AddValue("PathPoints", empty ? new PointF[0] : graphicsPath.PathPoints);
            info.AddValue("PathTypes", empty ? new byte[0] : graphicsPath.PathTypes);
            info.AddValue("FillMode", graphicsPath.FillMode);
            info.AddValue("HandlePoints", handlePoints.ToArray());
        }

        public abstract DrawObject Clone();

        /// <summary>
        /// Identifies the shape on its page (undo records refer to shapes by ID).
        /// </summary>
        public string ID { get; private set; }

        public bool Selected { get; set; }

        public Pen Pen { get; set; }

        public bool Filled { get; set; }

        /// <summary>
        /// Rotation applied so far, in degrees.
        /// </summary>
        public float Rotation { get; protected set; }

        public float ScaleX { get; private set; }

        public float ScaleY { get; private set; }

        /// <summary>
        /// The centre of the handles. Rotating or scaling about it leaves it in place, so turning a
        /// shape one way and back returns it exactly.
        /// </summary>
        public PointF RotationCenter
        {
            get
            {
                if (handlePoints.Count == 0)
                {
                    RectangleF bounds = graphicsPath.GetBounds();
                    return new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
                }
                float x = 0, y = 0;
                foreach (PointF point in handlePoints)
                {
                    x += point.X;
                    y += point.Y;
                }
                return new PointF(x / handlePoints.Count, y / handlePoints.Count);
            }
        }

        protected GraphicsPath GraphicsPath
        {
            get { return graphicsPath; }
        }

        public PointF[] HandlePoints
        {
            get { return handlePoints.ToArray(); }
        }

        /// <summary>
        /// Bounding box of the handles (of the path when there are none). Only rectangle-based
        /// shapes can be placed by setting it; other shapes are edited through their handles.
        /// </summary>
        public virtual RectangleF Bounds
        {
            get
            {
                if (handlePoints.Count == 0)
                    return graphicsPath.GetBounds();
                float left = handlePoints[0].X, top = handlePoints[0].Y, right = left, bottom = top;
                foreach (PointF point in handlePoints)
                {
                    left = Math.Min(left, point.X);
                    top = Math.Min(top, point.Y);
                    right = Math.Max(right, point.X);
                    bottom = Math.Max(bottom, point.Y);
                }
                return RectangleF.FromLTRB(left, top, right, bottom);
            }
            set { }
        }

        public PointF Location
        {
            get { return Bounds.Location; }
        }

        public SizeF Size
        {
            get { return Bounds.Size; }
        }

        public virtual void SetHandlePoint(int index, PointF point)
        {
            handlePoints[index] = point;
        }

        public virtual void Translate(float dx, float dy)
        {
            using (Matrix matrix = new Matrix())
            {
                matrix.Translate(dx, dy);
                Transform(matrix);
            }
        }

        public virtual void Rotate(float angle)
        {
            using (Matrix matrix = new Matrix())
            {
                matrix.RotateAt(angle, RotationCenter);
                Transform(matrix);
            }
            Rotation += angle;
        }

        /// <summary>
        /// Sets the scale of the shape to (scaleX, scaleY) of its drawn size, along its own rotated
        /// axes and about its centre; undo passes back the old scale.
        /// </summary>
        public virtual void Scale(float scaleX, float scaleY)
        {
            PointF center = RotationCenter;
            using (Matrix matrix = new Matrix())
            {
                matrix.Translate(center.X, center.Y);
                matrix.Rotate(Rotation);
                matrix.Scale(scaleX / ScaleX, scaleY / ScaleY);
                matrix.Rotate(-Rotation);
                matrix.Translate(-center.X, -center.Y);
                Transform(matrix);
            }
            ScaleX = scaleX;
            ScaleY = scaleY;
        }

        void Transform(Matrix matrix)
        {
            graphicsPath.Transform(matrix);
            if (handlePoints.Count > 0)
            {
                PointF[] points = handlePoints.ToArray();
                matrix.TransformPoints(points);
                handlePoints.Clear();
                handlePoints.AddRange(points);
            }
        }

        public virtual void Draw(Graphics g)
        {
            if (Filled)
                g.FillPath(Pen.Brush, graphicsPath);
            else
                g.DrawPath(Pen, graphicsPath);
        }

        public virtual void Draw(Graphics g, RectangleF rectangle)
        {
            Draw(g);
        }

        /// <summary>
        /// Whether the point lies on the outline (within tolerance) or, for a filled shape, inside.
        /// </summary>
        internal bool HitTest(PointF point, float tolerance)
        {
            if (Filled && graphicsPath.IsVisible(point))
                return true;
            using (Pen pen = new Pen(Color.Black, Pen.Width + 2 * tolerance))
                return graphicsPath.IsOutlineVisible(point, pen);
        }

        public virtual void Dispose()
        {
            graphicsPath.Dispose();
            Pen.Dispose();
        }
    }
}
