using System;
using System.Drawing;
using System.Windows.Forms;
using MathLib;
using DrawLib;

namespace TalsaRa
{
	/// <summary>
	/// Represents a tool for drawing lines
	/// </summary>
	sealed class DrawBrushTool : DrawTool
	{
        #region Fields
        private DrawLines drawLines;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DrawBrushTool"/> class
        /// </summary>
        public DrawBrushTool(){}
        #endregion

        #region Methods
        #region Events
        /// <summary>
        /// Called when the mouse button is released
        /// </summary>
        /// <param name="sender">Object which raised the event</param>
        /// <param name="e">Event parameters</param>
        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (!Test())
                return;

            var controller = Controller.GetController();

            if (isMouseDown)
            {
                int start = 0;
                var forDel = new System.Collections.Generic.List<PointF>();

                var points = drawLines.HandlePoints;
                for (int i = 1; i < points.Length - 1; i++)
                {
                    if (Math2D.GetDistance(points[start], points[i]) <= 20)
                    {
                        forDel.Add(points[i]);
                    }
                    else
                        start = i;
                }
                foreach (var pt in forDel)
                    drawLines.Remove(pt);

                Control.Page.Update();
                controller.Log.AddAction(new ActionRecord(
                    controller.Application.ActiveDocument.ID,
                    Control.Page.ID, DateTime.Now, new ActionCommand[] { ActionCommand.Add, ActionCommand.Object }, new object[] { new DrawObject[] { drawLines } }), true);
                isMouseDown = false;
                drawLines = null;
            }
        }

        /// <summary>
        /// Called when the mouse button is pressed
        /// </summary>
        /// <param name="sender">Object which raised the event</param>
        /// <param name="e">Event parameters</param>
        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (!Test())
                return;

            var controller = Controller.GetController();

            var point = ToScrollPoint(e.Location);
            if (e.Button == MouseButtons.Left && Control.Page.Contains(point))
            {
                isMouseDown = true;

                drawLines = new DrawLines();
                drawLines.Pen = controller.Options.DrawOptions.Pen;
                drawLines.Pen.Width *= 5;
                if (drawLines.Pen.Width > 30) drawLines.Pen.Width = 30;
                drawLines.Add(ToDrawPoint(point));
                Control.Page.Objects.Add(drawLines);
            }
        }

        /// <summary>
        /// Called when the mouse is moved
        /// </summary>
        /// <param name="sender">Object which raised the event</param>
        /// <param name="e">Event parameters</param>
        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!Test())
                return;

            var point = ToScrollPoint(e.Location);
            SetCursor(point);

            var controller = Controller.GetController();

            if (isMouseDown)
            {
                drawLines.Add(ToDrawPoint(point));
                Control.Page.Update();
            }
        }
        #endregion
        #endregion
	}
}
