/*
 * Draws a pie sector by dragging a rectangle on the page. A left press inside the page records the
 * start point. The first move while held creates a DrawPie with the current pen and fill setting
 * and adds it to the page, and every move resizes it to the rectangle spanned by the start and
 * current points. Release logs the sector as an Add/Object action only if a move created it, so a
 * click without dragging leaves nothing behind.
 */
using System.Windows.Forms;
using System.Drawing;

using DrawLib;

namespace TalsaRa
{
    /// <summary>
    /// Клас работы с секторами.
    /// </summary>
    internal sealed class DrawPieTool : DrawTool
    {
        /// <summary>
        /// Sector under construction; stays null until the first move after a press and is reset to
        /// null on release.
        /// </summary>
        private DrawPie drawPie;
        /// <summary>
        /// (-1,-1) marks a point as not yet set; PageSelection returns an empty rectangle while
        /// curPagePoint still holds it.
        /// </summary>
        private Point startPagePoint = new Point(-1, -1);
        /// <summary>
        /// Not reset on release, so it keeps the last drag position until the next move overwrites
        /// it.
        /// </summary>
        private Point curPagePoint = new Point(-1, -1);

        /// <summary>
        /// Конструктор класса работы с секторами.
        /// </summary>
        public DrawPieTool()
        {
        }
        
        /// <summary>
        /// Обработка нажатия кнопки мыши.
        /// </summary>
        /// <param name="sender">Источик вызова.</param>
        /// <param name="e">Аргументы события.</param>
        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (!Test()) return;
            Controller contr = Controller.GetController();
            Point p = ToScrollPoint(e.Location);
            if (e.Button == MouseButtons.Left && Control.Page.Contains(p))
            {
                isMouseDown = true;
                // Only the start point is stored here; no object exists until the mouse moves.
                startPagePoint = ToDrawPoint(p);
            }
        }

        /// <summary>
        /// Обработка отпускания кнопки мыши.
        /// </summary>
        /// <param name="sender">Источик вызова.</param>
        /// <param name="e">Аргументы события.</param>
        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (!Test()) return;
            Controller contr = Controller.GetController();
            if (isMouseDown)
            {
                isMouseDown = false;
                // Null when the button was released without any move, so nothing is logged for a
                // plain click.
                if (drawPie != null)
                {
                    contr.Log.AddAction(new ActionRecord(contr.Application.ActiveDocument.ID, Control.Page.ID, 
                        System.DateTime.Now, new ActionCommand[] { ActionCommand.Add, ActionCommand.Object }, new object[] { new DrawObject[] { drawPie } }), true);
                }
                drawPie = null;
            }
        }

        /// <summary>
        /// Обработка движения кнопки мыши.
        /// </summary>
        /// <param name="sender">Источик вызова.</param>
        /// <param name="e">Аргументы события.</param>
        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!Test()) return;
            Point p = ToScrollPoint(e.Location);
            SetCursor(p);
            Controller contr = Controller.GetController();
            if (isMouseDown)
            {
                curPagePoint = ToDrawPoint(p);
                if (drawPie == null)
                {
                    // Created once per drag with 90, 90 as constructor arguments; later moves only
                    // change its bounds.
                    drawPie = new DrawPie(90, 90);
                    drawPie.Pen = contr.Options.DrawOptions.Pen;
                    drawPie.Filled = contr.Options.DrawOptions.IsFillFigure;
                    Control.Page.Objects.Add(drawPie);
                }
                // Bounds follow the normalised drag rectangle, so dragging in any direction gives
                // a non-negative width and height.
                drawPie.Bounds = PageSelection;
                Control.Page.Update();
            }
        }

        /// <summary>
        /// Получить границы выделенной области на странице.
        /// </summary>
        private Rectangle PageSelection
        {
            get
            {
                // Example: start (50,40) and current (20,70) give a rectangle at (20,40) of size
                // 30x30; a current coordinate of -1 on either axis yields Rectangle.Empty.
                if (curPagePoint.X == -1 || curPagePoint.Y == -1)
                    return Rectangle.Empty;
                else
                    return new Rectangle(
                        new Point(System.Math.Min(startPagePoint.X, curPagePoint.X), System.Math.Min(startPagePoint.Y, curPagePoint.Y)),
                        new Size(System.Math.Abs(startPagePoint.X - curPagePoint.X), System.Math.Abs(startPagePoint.Y - curPagePoint.Y))
                    );
            }
        }
    }
}
