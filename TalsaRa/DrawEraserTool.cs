/*
 * Lets the user erase by dragging: a press inside the page starts a polyline stroke drawn in the
 * page's background color, mouse moves extend it, and release records it in the action log. The
 * drawEraser field holds the stroke from press to release, and isMouseDown makes moves and release
 * act only after a press that landed inside the page.
 */
using System;
using System.Linq;
using DrawLib;
using System.Windows.Forms;
using System.Drawing;

namespace TalsaRa
{
    /// <summary>
    /// Класс, представляющий инструмент ластик
    /// </summary>
    internal sealed class DrawEraserTool : DrawTool
    {
        private DrawEraser drawEraser;

        public DrawEraserTool()
            : base()
        { }

        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {

            if (!Test())
                return;

            Controller controller = Controller.GetController();
            Point dp = ToScrollPoint(e.Location);

            if (e.Button == MouseButtons.Left && Control.Page.Contains(dp))
            {
                isMouseDown = true;
                drawEraser = new DrawEraser(new DrawLines());
                // The pen width is the drawing width but never below 10: a width of 4 gives 10,
                // and a width of 15 gives 15.
                drawEraser.Object.Pen = new Pen(Control.Page.BackColor,
                                      (controller.Options.DrawOptions.Width > 10 ? controller.Options.DrawOptions.Width : 10));
                // The page test uses the scrolled point; only the stored point is converted to
                // drawing coordinates, then shifted by 5 in X and Y.
                dp = ToDrawPoint(dp);
                (drawEraser.Object as DrawLines).Add(new Point(dp.X + 5, dp.Y + 5));
                // The stroke joins the page objects at once, so it is painted while it is still
                // being dragged.
                Control.Page.Objects.Add(drawEraser);
            }

        }

        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (!Test())
                return;

            Controller controller = Controller.GetController();

            if (isMouseDown)
            {
                isMouseDown = false;

                //добавление операции в лог действий
                controller.Log.AddAction(new ActionRecord(controller.Application.ActiveDocument.ID,
                                                          Control.Page.ID, DateTime.Now,
                                                          new ActionCommand[] { ActionCommand.Add, ActionCommand.Object },
                                                          new DrawObject[][] { new DrawObject[] { drawEraser } }),
                                         true);
                // The stroke is logged as one Add/Object action holding only this object, then the
                // field is released so the next press starts a new stroke.
                drawEraser = null;
            }
        }

        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!Test())
                return;

            Point dp = ToScrollPoint(e.Location);
            // The cursor is updated on every move, whether a button is held or not.
            SetCursor(dp);

            Controller controller = Controller.GetController();

            if (isMouseDown)
            {
                dp = ToDrawPoint(dp);
                (drawEraser.Object as DrawLines).Add(new Point(dp.X + 5, dp.Y + 5));
                // Repaints the page so the newly added segment shows.
                Control.Page.Update();
            }
        }

    }
}
