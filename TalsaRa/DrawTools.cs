/*
 * Three mouse-driven tools that add shapes to the current page. The line and ellipse tools share
 * one cycle: a left press inside the page records the start point. The first move creates the
 * shape with the current pen and puts it on the page, and later moves reshape it. Release logs the
 * finished object as a single Add/Object action. The curve tool works differently: it adds a point
 * per click, keeps a trailing point that follows the cursor, and is finished with Escape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DrawLib;

namespace TalsaRa
{
#region DrawLineTool

	sealed class DrawLineTool : DrawTool
	{
		#region Fields
		
		DrawLine drawLine;
		PointF firstPoint;
		
		#endregion
		#region Methods

		protected override void OnMouseDown(object sender, MouseEventArgs e)
		{
			if (!Test()) return;

			Controller controller = Controller.GetController();

			Point point = ToScrollPoint(e.Location);

			if (e.Button == MouseButtons.Left && Control.Page.Contains(point))
			{
				isMouseDown = true;

				// No line exists yet, so a click released without moving adds nothing and logs
				// nothing.
				firstPoint = ToDrawPoint(point);
			}
		}
		protected override void OnMouseUp(object sender, MouseEventArgs e)
		{
			if (!Test()) return;

			Controller controller = Controller.GetController();

			if (isMouseDown)
			{
				isMouseDown = false;

				if (drawLine != null)
				{
					controller.Log.AddAction(
						new ActionRecord(
							controller.Application.ActiveDocument.ID,
							Control.Page.ID,
							DateTime.Now,
							new ActionCommand[] { ActionCommand.Add, ActionCommand.Object},
							new object[] { new DrawObject[] { drawLine } }),
						true);
				}

				drawLine = null;
			}
		}
		protected override void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!Test()) return;

			Point point = ToScrollPoint(e.Location);
			SetCursor(point);

			Controller controller = Controller.GetController();

			if (isMouseDown)
			{
				if (drawLine == null)
				{
					// The pen is read from the options once, when the shape is created; later
					// moves only shift the end point.
					drawLine = new DrawLine(firstPoint, ToDrawPoint(point));
					drawLine.Pen = controller.Options.DrawOptions.Pen;

					Control.Page.Objects.Add(drawLine);
				}
				else drawLine.Point2 = ToDrawPoint(point);

				Control.Page.Update();
			}
		}

		#endregion
	}

#endregion
#region DrawEllipseTool

	sealed class DrawEllipseTool : DrawTool
	{
		#region Fields
		
		DrawEllipse drawEllipse;

		/// <summary>
		/// Page points start at (-1, -1), which PageSelection treats as not yet set.
		/// </summary>
		Point startPagePoint = new Point(-1, -1);
		Point curPagePoint = new Point(-1, -1);
		
		#endregion
		#region Methods

		protected override void OnMouseDown(object sender, MouseEventArgs e)
		{
			if (!Test()) return;

			Controller controller = Controller.GetController();

			Point point = ToScrollPoint(e.Location);

			if (e.Button == MouseButtons.Left && Control.Page.Contains(point))
			{
				isMouseDown = true;

				startPagePoint = ToDrawPoint(point);
			}
		}
		protected override void OnMouseUp(object sender, MouseEventArgs e)
		{
			if (!Test()) return;

			Controller controller = Controller.GetController();

			if (isMouseDown)
			{
				isMouseDown = false;

				if (drawEllipse != null)
				{
					controller.Log.AddAction(
						new ActionRecord(
							controller.Application.ActiveDocument.ID,
							Control.Page.ID,
							DateTime.Now,
							new ActionCommand[] { ActionCommand.Add, ActionCommand.Object },
							new object[] { new DrawObject[] { drawEllipse } }),
						true);
				}

				drawEllipse = null;
			}
		}
		protected override void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!Test()) return;

			Point point = ToScrollPoint(e.Location);
			SetCursor(point);

			Controller controller = Controller.GetController();

			if (isMouseDown)
			{
				curPagePoint = ToDrawPoint(point);

				if (drawEllipse == null)
				{
					drawEllipse = new DrawEllipse();
					drawEllipse.Pen = controller.Options.DrawOptions.Pen;
					drawEllipse.Filled = controller.Options.DrawOptions.IsFillFigure;

					Control.Page.Objects.Add(drawEllipse);
				}

				// Example: a press at (10, 40) dragged to (30, 20) gives bounds at (10, 20) sized
				// 20 by 20. Dragging in any direction therefore yields a positive size.
				drawEllipse.Bounds = PageSelection;
				
				Control.Page.Update();
			}
		}

		RectangleF PageSelection
		{
			get
			{
				if (curPagePoint.X == -1 || curPagePoint.Y == -1) return RectangleF.Empty;

				return new RectangleF(
					new PointF(
						Math.Min(startPagePoint.X, curPagePoint.X),
						Math.Min(startPagePoint.Y, curPagePoint.Y)),
					new SizeF(
						Math.Abs(startPagePoint.X - curPagePoint.X),
						Math.Abs(startPagePoint.Y - curPagePoint.Y)));
			}
		}

		#endregion
	}

#endregion
#region DrawCurveTool

	sealed class DrawCurveTool : DrawTool
	{
		#region Fields
		
		DrawCurve drawCurve;

		/// <summary>
		/// True while the last handle point is only the cursor preview added by OnMouseMove. That
		/// point must be removed before a clicked point is added or the curve is finished.
		/// </summary>
		bool isMouseMove;
		
		#endregion
		#region Methods

		protected override void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (!Test()) return;

			Controller controller = Controller.GetController();
			
			if (e.KeyCode == Keys.Escape)
			{
				if (drawCurve != null)
				{
					// Drops the preview point so the logged curve ends at the last clicked point.
					if (isMouseMove) drawCurve.RemoveAt(drawCurve.HandlePoints.Length - 1);

					Control.Page.Update();

					controller.Log.AddAction(
						new ActionRecord(
							controller.Application.ActiveDocument.ID,
							Control.Page.ID,
							DateTime.Now,
							new ActionCommand[] { ActionCommand.Add, ActionCommand.Object },
							new object[] { new DrawObject[] { drawCurve } }),
						true);

					drawCurve = null;
				}
			}
		}
		protected override void OnMouseDown(object sender, MouseEventArgs e)
		{
			if (!Test()) return;

			Controller controller = Controller.GetController();
			
			Point point = ToScrollPoint(e.Location);

			if (e.Button == MouseButtons.Left && Control.Page.Contains(point))
			{
				// The first click creates the curve. Later clicks first replace the preview point
				// with the clicked one.
				if (drawCurve == null)
				{
					drawCurve = new DrawCurve();
					drawCurve.Pen = controller.Options.DrawOptions.Pen;

					Control.Page.Objects.Add(drawCurve);
				}
				else if (isMouseMove) drawCurve.RemoveAt(drawCurve.HandlePoints.Length - 1);

				// Here isMouseDown marks that the last point was fixed by a click, not that the
				// button is held. The first move after a click must keep that point rather than
				// remove it.
				isMouseDown = true;
				isMouseMove = false;

				drawCurve.Add(ToDrawPoint(point));
			}
		}
		/// <summary>
		/// Release does nothing, because curve points are added on press.
		/// </summary>
		protected override void OnMouseUp(object sender, MouseEventArgs e)
		{
		}
		protected override void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!Test()) return;

			Point point = ToScrollPoint(e.Location);
			SetCursor(point);
			
			if (drawCurve != null)
			{
				// Trace: a click at A gives [A]; a move to B gives [A, B]; a move to C replaces B,
				// giving [A, C]; a click at D replaces C, giving [A, D].
				if (!isMouseDown) drawCurve.RemoveAt(drawCurve.HandlePoints.Length - 1);

				isMouseDown = false;
				isMouseMove = true;

				drawCurve.Add(ToDrawPoint(point));

				Control.Page.Update();
			}
		}

		#endregion
	}

	#endregion
}
