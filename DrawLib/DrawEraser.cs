/*
 * An eraser stroke: wraps the shape drawn in the page's background colour (DrawEraserTool gives
 * it a DrawLines) and passes drawing, placing and moving on to it. Pages skip it when hit-testing,
 * so a stroke of background colour cannot be picked like a shape.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace DrawLib
{
    [Serializable]
    public sealed class DrawEraser : DrawObject
    {
        public DrawEraser(DrawObject drawObject)
        {
            Object = drawObject;
        }

        public DrawEraser(DrawEraser drawEraser)
            : base(drawEraser)
        {
            Object = drawEraser.Object.Clone();
        }

        private DrawEraser(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Object = (DrawObject)info.GetValue("Object", typeof(DrawObject));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Object", Object);
        }

        public override DrawObject Clone()
        {
            return new DrawEraser(this);
        }

        /// <summary>
        /// The shape drawn by the eraser.
        /// </summary>
        public DrawObject Object { get; private set; }

        public override RectangleF Bounds
        {
            get { return Object.Bounds; }
            set { Object.Bounds = value; }
        }

        public override void SetHandlePoint(int index, PointF point)
        {
            Object.SetHandlePoint(index, point);
        }

        public override void Translate(float dx, float dy)
        {
            Object.Translate(dx, dy);
        }

        public override void Rotate(float angle)
        {
            base.Rotate(angle);
            Object.Rotate(angle);
        }

        public override void Scale(float scaleX, float scaleY)
        {
            base.Scale(scaleX, scaleY);
            Object.Scale(scaleX, scaleY);
        }

        public override void Draw(Graphics g)
        {
            Object.Draw(g);
        }

        public override void Draw(Graphics g, RectangleF rectangle)
        {
            Object.Draw(g, rectangle);
        }

        public override void Dispose()
        {
            Object.Dispose();
            base.Dispose();
        }
    }
}
