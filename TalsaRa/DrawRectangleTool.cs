/*
 * Lets the user drag out a rectangle on the current page. A left press inside the page records the
 * start point, and each move while pressed updates the end point. The first move creates the
 * rectangle, and later moves resize it. Releasing the button logs an Add action for it. The
 * points, the isMouseDown flag and drawRectangle carry the state between events, and a click with
 * no movement creates nothing and logs nothing.
 */
using System.Drawing;
using System.Windows.Forms;

using DrawLib;

using Math = System.Math;

namespace TalsaRa
{
    internal sealed class DrawRectangleTool : DrawTool
    {
        #region Variables

        /// <summary>
        /// A coordinate of -1 marks a point that has not been set yet.
        /// </summary>
        private Point startPagePoint = new Point(-1, -1);
        private Point curPagePoint = new Point(-1, -1);
        private DrawRectangle drawRectangle;

        #endregion

        #region Constructor

        public DrawRectangleTool()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Normalizes the two corners to a top-left origin and a positive size, so dragging in any
        /// direction works. For example, a start of (50,40) and a current point of (10,60) give
        /// location (10,40) and size (40,20). The rectangle stays empty until the current point is
        /// set.
        /// </summary>
        private Rectangle PageSelection
        {
            get
            {
                if (curPagePoint.X == -1 || curPagePoint.Y == -1)
                    return Rectangle.Empty;
                return new Rectangle(new Point(Math.Min(startPagePoint.X, curPagePoint.X),
                                               Math.Min(startPagePoint.Y, curPagePoint.Y)),
                                     new Size(Math.Abs(startPagePoint.X - curPagePoint.X),
                                              Math.Abs(startPagePoint.Y - curPagePoint.Y)));
            }
        }

        #endregion

        #region Overriden events override functions

        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (!Test())
                return;

            Controller.GetController();
            var drawPoint = ToScrollPoint(e.Location);

            // Only a left-button press landing inside the page starts a drag. The start point is
            // stored in drawing coordinates.
            if (e.Button == MouseButtons.Left && Control.Page.Contains(drawPoint))
            {
                isMouseDown = true;
                startPagePoint = ToDrawPoint(drawPoint);
            }
        }

        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (!Test())
                return;

            var contr = Controller.GetController();

            if (isMouseDown)
            {
                isMouseDown = false;
                // drawRectangle is still null when the mouse did not move during the press, so
                // nothing is logged. It is reset afterwards so the next drag creates a new object.
                if (drawRectangle != null)
                {
                    contr.Log.AddAction(new ActionRecord(contr.Application.ActiveDocument.ID, Control.Page.ID,
                                                         System.DateTime.Now,
                                                         new[] {ActionCommand.Add, ActionCommand.Object},
                                                         new object[] {new DrawObject[] {drawRectangle}}), true);
                }
                drawRectangle = null;
            }
        }

        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!Test())
                return;

            var drawPoint = ToScrollPoint(e.Location);

            SetCursor(drawPoint);

            var contr = Controller.GetController();

            if (isMouseDown)
            {
                curPagePoint = ToDrawPoint(drawPoint);

                // The rectangle takes its pen and fill from the options as they stand when the
                // drag begins, and it is added to the page only once. Later moves change only its
                // bounds.
                if (drawRectangle == null)
                {
                    drawRectangle = new DrawRectangle();
                    drawRectangle.Pen = contr.Options.DrawOptions.Pen;
                    drawRectangle.Filled = contr.Options.DrawOptions.IsFillFigure;
                    Control.Page.Objects.Add(drawRectangle);
                }

                drawRectangle.Bounds = PageSelection;

                Control.Page.Update();
            }
        }

        #endregion
    }
}
