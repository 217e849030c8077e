/*
 * Builds a polyline from left clicks on the page. The first click creates a DrawLines with the
 * current pen and adds it to the page, and each later click fixes a point. Mouse moves keep one
 * trailing preview point at the cursor. Escape ends the line and records it in the action log. The
 * isMouseDown and isMouseMove flags tell whether the last point is a fixed click or a replaceable
 * preview.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DrawLib;
using ConfigOrg;

namespace TalsaRa
{
	internal sealed class DrawLinesTool : DrawTool
	{
		private DrawLines drawLines;
		private bool isMouseMove;

		public DrawLinesTool()
		{ }

		protected override void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (!Test())
			{
				return;
			}

			Controller controller = Controller.GetController();

			if (e.KeyCode == Keys.Escape && drawLines != null)
			{
				// A preview point exists only after a move, so it is dropped before the finished
				// line is logged.
				if (isMouseMove)
				{
					drawLines.RemoveAt(drawLines.HandlePoints.Length - 1, true);
				}

				Control.Page.Update();

				controller.Log.AddAction(new ActionRecord(controller.Application.ActiveDocument.ID,
					Control.Page.ID, DateTime.Now, new ActionCommand[] { 
					ActionCommand.Add, ActionCommand.Object }, new object[] { 
					new DrawObject[] { drawLines } }), true);

				// Clearing the reference makes the next click start a new line.
				drawLines = null;
			}
		}

		protected override void OnMouseDown(object sender, MouseEventArgs e)
		{
			if (!Test())
			{
				return;
			}

			Controller controller = Controller.GetController();

			Point point = ToScrollPoint(e.Location);

			// левая кнопка мыши
			if (e.Button == MouseButtons.Left && Control.Page.Contains(point))
			{
				// нет объекта для рисования
				if (drawLines == null)
				{
					drawLines = new DrawLines();
					drawLines.Pen = controller.Options.DrawOptions.Pen;
					Control.Page.Objects.Add(drawLines);
				}
				// есть объект для рисования (состояние движения мыши)
				else if (isMouseMove)
				{
					// A preview point left by an earlier move is replaced by the clicked point,
					// which then stays fixed.
					drawLines.RemoveAt(drawLines.HandlePoints.Length - 1, false);
				}

				isMouseDown = true;
				isMouseMove = false;
				drawLines.Add(ToDrawPoint(point));
			}
		}

		protected override void OnMouseUp(object sender, MouseEventArgs e)
		{}

		protected override void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!Test())
			{
				return;
			}

			Point point = ToScrollPoint(e.Location);
			SetCursor(point);

			if (drawLines != null)
			{
				// Right after a click the last point is fixed and kept; otherwise the previous
				// preview point is removed before the new one is added.
				if (!isMouseDown)
				{
					drawLines.RemoveAt(drawLines.HandlePoints.Length - 1, false);
				}

				isMouseDown = false;
				isMouseMove = true;
				drawLines.Add(ToDrawPoint(point));
				Control.Page.Update();
			}
		}
	}
}
