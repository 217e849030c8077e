/*
 * Lets the user drag the page (format) around the scheme with the left mouse button, or resize it
 * by dragging one of its vertex markers. OnMouseDown records the press point and the page's
 * starting location. If the press lands within 5 of a vertex, it switches to resize mode, saves
 * the starting size and sets ViewScale to 1.0 for the duration of the drag. OnMouseMove then
 * either shifts the page by the step since the last point or moves the grabbed handle. OnMouseUp
 * restores the scale and writes an action record holding the old and new location or rectangle, so
 * the press must come first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using MathLib;

namespace TalsaRa
{
    /// <summary>
    /// Инструмент для масштабирования, перемещения формата
    /// </summary>
    internal sealed class DrawHandTool : DrawTool
    {
        #region Поля

        /// <summary>
        /// Точка, в которой щелкнули мышью или последняя точка при перемещении
        /// </summary>
        private Point startPoint = new Point(-1, -1);

        /// <summary>
        /// Номер точки формата, которую перемещаем в данный момент
        /// </summary>
        private int pointNumber;

        /// <summary>
        /// Текущая точка
        /// </summary>
        private Point curPoint = new Point(-1, -1);

        /// <summary>
        /// Первоначальное положение формата
        /// </summary>
        private PointF pagePoint;

        /// <summary>
        /// Первоначальный размер формата
        /// </summary>
        private SizeF pageSize;

        /// <summary>
        /// ViewScale the page had when a resize began; OnMouseUp puts this value back.
        /// </summary>
        private float scale;

        /// <summary>
        /// Position of the grabbed vertex at the moment the resize began.
        /// </summary>
        private PointF pageMovePoint;
        #endregion

        #region Инициализация
        /// <summary>
        /// Конструктор
        /// </summary>
        public DrawHandTool()
        {
        }
        #endregion

        #region События мыши
        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Returns at once when Test() fails, leaving every flag and point unchanged.
            if (!Test())
                return;

            Controller con = Controller.GetController();

            //Определяем точку в системе координат схемы
            startPoint = ToScrollPoint(e.Location);

            //Если щелкнули в формате
            if (e.Button == MouseButtons.Left &&
                Control.Page.Contains(startPoint))
            {
                isMouseDown = true;
                // The starting location is kept so OnMouseUp can tell whether the page moved and
                // can log the old position.
                pagePoint = Control.Page.Location;

                //Если щелкнули в маркере
                PointF[] points = Control.Page.GetVertexes();
                for (int i = 0; i < points.Length; i++)
                {
                    // A vertex counts as hit when Math2D.GetDistance to the press point is at most
                    // 5; otherwise the press starts a plain move.
                    if(Math2D.GetDistance(startPoint, points[i]) <= 5)
                    {
                        pointNumber = i;
                        pageMovePoint = points[i];
                        isResize = true;
                        pageSize = Control.Page.Size;

                        // The current scale is saved and the page is set to 1.0 while the handle
                        // is dragged. When the scale is already 1.0, scale stays 1.0 and OnMouseUp
                        // changes nothing.
                        scale = 1.0F;
                        if (Control.Page.ViewScale != 1.0F)
                        {
                            scale = Control.Page.ViewScale;
                            Control.Page.ViewScale = 1.0F;
                        }

                        // The first vertex within range wins, so overlapping markers resolve to
                        // the lowest index.
                        break;
                    }
                }
            }
        }

        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (!Test())
                return;

            Controller con = Controller.GetController();
            if (isMouseDown)
            {
                if (!isResize)
                {
                    // Offset between the current and the original location. For a drag from
                    // (10,10) to (25,10) this is (15,0), and the record stores (10,10) and
                    // (25,10).
                    PointF p = new PointF(Control.Page.Location.X - pagePoint.X,
                       Control.Page.Location.Y - pagePoint.Y);

                    // A click without movement gives an empty offset and adds nothing to the log.
                    if (!p.IsEmpty)
                    {
                        con.Log.AddAction(new ActionRecord(con.Application.ActiveDocument.ID,
                            Control.Page.ID, DateTime.Now, new ActionCommand[] { ActionCommand.Change,
                                ActionCommand.Page, ActionCommand.Location }, new object[] { pagePoint,
                                    Control.Page.Location }), false);
                    }
                }
                else
                {
                    // Restores the scale that OnMouseDown saved before it forced 1.0.
                    if (scale != Control.Page.ViewScale)
                    {
                        Control.Page.ViewScale = scale;
                    }

                    // A resize is always logged, even if the rectangle did not change, with the
                    // old and new bounds as RectangleF values.
                    con.Log.AddAction(new ActionRecord(con.Application.ActiveDocument.ID,
                            Control.Page.ID, DateTime.Now, new ActionCommand[] { ActionCommand.Change,
                                ActionCommand.Page, ActionCommand.LocationSize},
                            new object[] { new RectangleF(pagePoint, pageSize),
                                    new RectangleF(Control.Page.Location, Control.Page.Size) }), true);
                }
                // Both flags are cleared so the next press starts from a fresh state.
                isMouseDown = isResize = false;
            }
        }

        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!Test())
                return;

            curPoint = ToScrollPoint(e.Location);
            // The cursor is set from the current point first; the vertex check below may then
            // replace it with SizeAll.
            SetCursor(curPoint);
            Controller con = Controller.GetController();
            if (isMouseDown)
            {
                //Если перемещаем формат
                if (!isResize)
                {
                    // The step is measured from the previous move point, not from the press. From
                    // (50,50) to (53,48) the page shifts by (3,-2), and (53,48) becomes the new
                    // base.
                    int deltaX = curPoint.X - startPoint.X;
                    int deltaY = curPoint.Y - startPoint.Y;

                    PointF p = new PointF(Control.Page.Location.X + deltaX,
                        Control.Page.Location.Y + deltaY);

                    Control.Page.Location = p;

                    startPoint = curPoint;
                }
                else
                {
                    //Изменяем размер формат
                    Control.Page.SetHandlePoint(pointNumber, curPoint);
                    // Repaints the main form at once so the new page shape shows while dragging.
                    con.MainForm.Refresh();
                    // After the handle moves, pointNumber is re-chosen as the first vertex now
                    // within 5 of the cursor, and later moves drive that vertex. If none is in
                    // range, the previous index is kept.
                    PointF[] points = Control.Page.GetVertexes();
                    for (int i = 0; i < points.Length; i++)
                    {
                        if (Math2D.GetDistance(curPoint, points[i]) <= 5)
                        {
                            pointNumber = i;
                            break;
                        }
                    }

                    // Keeps startPoint current, as in the move branch.
                    startPoint = curPoint;
                }
            }
            else
            {
                //Если курсор не в режиме перемещения и указатель мыши внутри формата
                if (!isMouseDown && Control.Page.Contains(curPoint))
                {
                    // Over a vertex marker the cursor becomes SizeAll; elsewhere inside the page
                    // it stays as SetCursor left it.
                    PointF[] points = Control.Page.GetVertexes();
                    foreach (PointF p in points)
                    {
                        if (Math2D.GetDistance(curPoint, p) <= 5)
                        {
                            Control.Cursor = Cursors.SizeAll;
                            return;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
