/*
 * Keeps the polygon's points in handlePoints and rebuilds its GraphicsPath after each change. One
 * point becomes a small filled dot, two points a line, and three or more a closed outline. Add and
 * SetHandlePoint apply the same rule. Remove changes only handlePoints and leaves the path as it
 * was.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

using System.Runtime.Serialization;

namespace DrawLib
{
  [Serializable]
  public sealed class DrawPolygon : DrawObject
  {
    public  DrawPolygon() { }

    public  DrawPolygon(DrawPolygon drawPolygon) : base(drawPolygon) { }

    private DrawPolygon(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
    }

    public override DrawObject Clone()
    {
      return new DrawPolygon(this);
    }

    public void Add(PointF point)
    {
      if (handlePoints.Count == 0)
      {
        Filled = true;
        GraphicsPath.Reset();
        // A pen width of 1 gives a 2 by 2 dot, and any other width w gives a w by w dot. The point
        // is the rectangle's top-left corner.
        GraphicsPath.AddEllipse(new RectangleF(point, new SizeF(Pen.Width == 1 ? 2 : Pen.Width, Pen.Width == 1 ? 2 : Pen.Width)));

        handlePoints.Add(point);
      }
      else
      {
        Filled = false;
        handlePoints.Add(point);

        // The whole path is rebuilt from every point, so older segments are never added twice.
        GraphicsPath.Reset();

        if (handlePoints.Count == 2)
        {
          GraphicsPath.AddLine(handlePoints[0], handlePoints[1]);
        }
        else
        {
          GraphicsPath.AddPolygon(handlePoints.ToArray());
        }
      }
    }

    public void Remove(PointF point)
    {
      // Only a point with exactly equal coordinates is found, and no match removes nothing.
      int index = handlePoints.IndexOf(point);

      if (index >= 0)
      {
        handlePoints.RemoveAt(index);
      }
    }

    public override void SetHandlePoint(int index, PointF point)
    {
      // The index must already exist.
      handlePoints[index] = point;

      if (handlePoints.Count == 1)
      {
        Filled = true;
        GraphicsPath.Reset();
        GraphicsPath.AddEllipse(new RectangleF(point, new SizeF(Pen.Width == 1 ? 2 : Pen.Width, Pen.Width == 1 ? 2 : Pen.Width)));
      }
      else
      {
        Filled = false;

        GraphicsPath.Reset();

        if (handlePoints.Count == 2)
        {
          GraphicsPath.AddLine(handlePoints[0], handlePoints[1]);
        }
        else
        {
          GraphicsPath.AddPolygon(handlePoints.ToArray());
        }
      }
    }
  }
}
