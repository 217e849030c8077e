/*
 * Holds a straight line as a two-point GraphicsPath, with its endpoints also kept in handlePoints.
 * The constructors and the Point1 and Point2 setters build the path first and then copy the
 * handles from it. SetHandlePoint works the other way, writing the handle first and then
 * rebuilding the path from the handles. Point1 and Point2 read the path, so the path must already
 * hold two points.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

using System.Runtime.Serialization;

namespace DrawLib
{
  [Serializable]
  public sealed class DrawLine : DrawObject
  {
    public DrawLine() { }
    public DrawLine(Point p1, Point p2) : this()
    {
      GraphicsPath.AddLine(p1, p2);

      handlePoints.Clear();
      // Copying the path's points back keeps the handles the same as the drawn line.
      handlePoints.AddRange(GraphicsPath.PathPoints);
    }
    public DrawLine(PointF p1, PointF p2) : this()
    {
      GraphicsPath.AddLine(p1, p2);

      handlePoints.Clear();
      handlePoints.AddRange(GraphicsPath.PathPoints);
    }

    public DrawLine(DrawLine drawLine) : base(drawLine) { }

    private DrawLine(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
    }

    public override DrawObject Clone()
    {
      return new DrawLine(this);
    }

    public PointF Point1
    {
      get
      {
        return GraphicsPath.PathPoints[0];
      }
      set
      {
        // The other endpoint is read before Reset clears the path.
        PointF point = GraphicsPath.PathPoints[1];
        GraphicsPath.Reset();
        GraphicsPath.AddLine(value, point);

        handlePoints.Clear();
        handlePoints.AddRange(GraphicsPath.PathPoints);
      }
    }

    public PointF Point2
    {
      get
      {
        return GraphicsPath.PathPoints[1];
      }
      set
      {
        // The other endpoint is saved before the reset, as in Point1.
        PointF point = GraphicsPath.PathPoints[0];
        GraphicsPath.Reset();
        GraphicsPath.AddLine(point, value);

        handlePoints.Clear();
        handlePoints.AddRange(GraphicsPath.PathPoints);
      }
    }

    public override void SetHandlePoint(int index, PointF point)
    {
      handlePoints[index] = point;

      GraphicsPath.Reset();
      // For example, with handle 0 at (0,0) and handle 1 set to (5,5), the line runs from (0,0) to
      // (5,5).
      GraphicsPath.AddLine(handlePoints[0], handlePoints[1]);
    }
  }
}
