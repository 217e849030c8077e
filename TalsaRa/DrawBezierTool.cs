/*
 * Builds a Bézier curve from clicks. The first left click inside the page creates a DrawBezier
 * with the current pen and adds it to the page, and each click then fixes a handle point. Mouse
 * moves keep one extra trailing point that follows the cursor as a preview. Escape drops that
 * point, records the curve as an Add Object action and ends the curve.
 */
using System.Windows.Forms;
using DrawLib;
using System.Drawing;

namespace TalsaRa
{
    /// <summary>
    /// Рисование кривой Безье
    /// </summary>
    internal sealed class DrawBezierTool : DrawTool
    {
        /// <summary>
        /// Объект кривой Безье
        /// </summary>
        private DrawBezier drawBezier = null;
        /// <summary>
        /// var isMouseMove
        /// </summary>
        private bool isMouseMove = false;

        /// <summary>
        /// Конструктор класса DrawBezierTool
        /// </summary>
        public DrawBezierTool()
            : base()
        {
        }

        /// <summary>
        /// Обработчик событий нажатия клавиши
        /// </summary>
        /// <param name="sender">Контроллер событий</param>
        /// <param name="e">Аргументы события</param>
        protected override void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!Test()) return;
            Controller contr = Controller.GetController();
            if (e.KeyCode == Keys.Escape && drawBezier != null)
            {
                // The trailing preview exists only if the mouse moved since the last click; Escape
                // right after a click keeps every point.
                if (isMouseMove)
                    drawBezier.RemoveAt(drawBezier.HandlePoints.Length - 1);
                Control.Page.Update();
                contr.Log.AddAction(new ActionRecord(contr.Application.ActiveDocument.ID, Control.Page.ID, System.DateTime.Now,
                    new ActionCommand[2] { ActionCommand.Add, ActionCommand.Object },
                    new object[1] { new DrawLib.DrawObject[1] { drawBezier } }), true);
                drawBezier = null;
            }
        }

        /// <summary>
        /// Обработчик событий нажатия мышкой
        /// </summary>
        /// <param name="sender">Контроллер событий</param>
        /// <param name="e">Аргументы события</param>
        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (!Test()) return;
            Controller contr = Controller.GetController();
            Point point = this.ToScrollPoint(e.Location);
            if (e.Button == MouseButtons.Left && Control.Page.Contains(point))
            {
                // A click after a move replaces the preview point. Example: a click at A gives
                // [A]; moves to P1 then P2 give [A, P1] then [A, P2]; a click at B removes P2 and
                // adds B, giving [A, B].
                if (drawBezier == null)
                {
                    drawBezier = new DrawBezier();
                    drawBezier.Pen = contr.Options.DrawOptions.Pen;
                    Control.Page.Objects.Add(drawBezier);
                }
                else if (isMouseMove)
                    drawBezier.RemoveAt(drawBezier.HandlePoints.Length - 1);
                // isMouseDown tells OnMouseMove that the last point is a fixed click point, so the
                // next move appends a preview instead of replacing it.
                isMouseDown = true;
                isMouseMove = false;
                drawBezier.Add(this.ToDrawPoint(point));
            }
        }

        /// <summary>
        /// Обработчик событий отжатия мышки
        /// </summary>
        /// <param name="sender">Контроллер событий</param>
        /// <param name="e">Аргументы события</param>
        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
        }
  
        /// <summary>
        /// Обработчик события движения мышки
        /// </summary>
        /// <param name="sender">Контроллер событий</param>
        /// <param name="e">Аргументы события</param>
        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!Test()) return;
            Point point = this.ToScrollPoint(e.Location);
            this.SetCursor(point);
            if (drawBezier != null)
            {
                // Apart from the first move after a click, the last point is the previous preview
                // and is replaced, so only one preview point ever trails the fixed ones.
                if (!isMouseDown)
                    drawBezier.RemoveAt(drawBezier.HandlePoints.Length - 1);
                isMouseDown = false;
                isMouseMove = true;
                drawBezier.Add(this.ToDrawPoint(point));
                Control.Page.Update();
            }
        }
    }
}
