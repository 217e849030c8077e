/*
 * Lets the user drag out an arc on the current page. A left press inside the page records the
 * start point. Each move with the button held resizes a single arc to the rectangle between the
 * start and the current point. Release records the arc in the controller's action log. The arc is
 * created and added to the page on the first move of a drag, so a click without movement adds
 * nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DrawLib;

namespace TalsaRa
{
	/// <summary>
	/// Inserting arcs in DrawPage
	/// </summary>
	internal sealed class DrawArcTool:DrawTool
	{
		public DrawArcTool()
		{ 
		}

		DrawArc drawArc;
		Point startPagePoint=new Point(-1,-1);
		Point curPagePoint = new Point(-1,-1);
		protected override void OnMouseDown(object sender, MouseEventArgs e)
		{
			if(!this.Test())
				return;
			Controller controller=Controller.GetController();
			Point p=this.ToScrollPoint(e.Location);
			// The press counts only for the left button on a point inside the page. The start is
			// kept in draw coordinates, the same space PageSelection works in.
			if(e.Button ==  MouseButtons.Left && this.Control.Page.Contains(p))
			{
				isMouseDown=true;
				startPagePoint=this.ToDrawPoint(p);
			}
		}

		protected override void OnMouseUp(object sender, MouseEventArgs e)
		{
			if(!this.Test())
				return;
			Controller controller=Controller.GetController();
			if(this.isMouseDown)
			{
				isMouseDown=false;
				// A drag that never moved leaves drawArc null, so nothing is logged.
				if(this.drawArc!=null)
				{
					controller.Log.AddAction(new ActionRecord(controller.Application.ActiveDocument.ID,this.Control.Page.ID,DateTime.Now, new ActionCommand[]{ActionCommand.Add,ActionCommand.Object}, new object[]{new DrawObject[]{drawArc}}),true);
				}
				// Clearing the reference makes the next drag build a new arc instead of resizing
				// this one.
				this.drawArc=null;
			}
		}

		protected override void OnMouseMove(object sender, MouseEventArgs e)
		{
			if(!Test())
				return;
			Point p=this.ToScrollPoint(e.Location);
			SetCursor(p);
			Controller controller=Controller.GetController();

			if(this.isMouseDown)
			{
				curPagePoint=ToDrawPoint(p);
				if(drawArc==null)
				{
					// Pen and fill are read from the options only here, so options changed during
					// a drag do not reach this arc.
					drawArc=new DrawArc(90f,90f);
					drawArc.Pen=controller.Options.DrawOptions.Pen;
					drawArc.Filled=controller.Options.DrawOptions.IsFillFigure;
					this.Control.Page.Objects.Add(drawArc);
				}
				this.drawArc.Bounds=PageSelection;
				Control.Page.Update();
			}
		}
		private Rectangle PageSelection
		{
			get
			{
				// Start (10,40) and current (30,20) give a rectangle at (10,20) of size 20x20. A
				// -1 coordinate means no move has been seen yet.
				if(curPagePoint.X == -1 || curPagePoint.Y == -1)
					return Rectangle.Empty;
				else
					return new Rectangle(
							 new Point(
								Math.Min(startPagePoint.X,curPagePoint.X),
								Math.Min(startPagePoint.Y,curPagePoint.Y)
								),
								new Size(Math.Abs(startPagePoint.X - curPagePoint.X),
								Math.Abs(startPagePoint.Y -curPagePoint.Y)
								));
			}
		}
	}

}
