using System.Windows.Forms;
using System.Drawing;
using System;
using ToolkitLib;

namespace TalsaRa
{
    /// <summary>
    /// Рисование области
    /// </summary>
    internal sealed class DrawRegionTool : DrawTool
    {
        /// <summary>
        /// Начальная точка выделения
        /// </summary>
        private Point startRegionPoint = new Point(-1, -1);
        /// <summary>
        /// Конечная точка выделения
        /// </summary>
        private Point curRegionPoint = new Point(-1, -1);
        /// <summary>
        /// Начальная точка выделения
        /// </summary>
        private Point startPoint = new Point(-1, -1);
        /// <summary>
        /// Конечная точка выделения
        /// </summary>
        private Point curPoint = new Point(-1, -1);
        /// <summary>
        /// Начальная точка страницы
        /// </summary>
        private Point startPagePoint = new Point(-1, -1);
        /// <summary>
        /// Конечная точка страницы
        /// </summary>
        private Point curPagePoint = new Point(-1, -1);

        /// <summary>
        /// Конструктор класса DrawRegionTool
        /// </summary>
        public DrawRegionTool()
            : base()
        {
        }

        /// <summary>
        /// Обработчик события нажатия мышки
        /// </summary>
        /// <param name="sender">Контроллер событий</param>
        /// <param name="e">Аргументы события</param>
        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (!Test()) return;
            Controller contr = Controller.GetController();
            startRegionPoint = e.Location;
            startPoint = ToScrollPoint(e.Location);
            startPagePoint = this.ToDrawPoint(startPoint);
            if (e.Button == MouseButtons.Left && Control.Page.Contains(startPoint))
            {
                isMouseDown = true;
            }
        }

        /// <summary>
        /// Обработчик события отжатия мышки
        /// </summary>
        /// <param name="sender">Контроллер событий</param>
        /// <param name="e">Аргументы события</param>
        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (!Test()) return;
            Controller contr = Controller.GetController();
            if (isMouseDown)
            {
                isMouseDown = false;
            }
        }

        /// <summary>
        /// Обработчик события перемещения мышки
        /// </summary>
        /// <param name="sender">Контроллер событий</param>
        /// <param name="e">Аргументы события</param>
        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!Test()) return;
            curRegionPoint = e.Location;
            curPoint = ToScrollPoint(e.Location);
            curPagePoint = this.ToDrawPoint(curPoint);
            SetCursor(curPoint);
            Controller contr = Controller.GetController();
            if (isMouseDown && Control.Page.Contains(curPoint))
            {
                DrawReversibleRectangle(startRegionPoint, curRegionPoint);
                Control.Page.SelectedRegion = PageSelection;
            }
        }

        /// <summary>
        /// Рисует пунктирный прямоугольник с координатами, расположенными в соответствии с
        /// параметрами point1 и point2
        /// </summary>
        /// <param name="point1">Точка 1</param>
        /// <param name="point2">Точка 2</param>
        private void DrawReversibleRectangle(PointF point1, PointF point2)
        {
            Control.Refresh();
            Controller.GetController().MainForm.Refresh();
            Point pt1 = Control.PointToScreen(new Point((int)point1.X, (int)point1.Y));
            Point pt2 = Control.PointToScreen(new Point((int)point2.X, (int)point2.Y));
            Rectangle rect = new Rectangle();
            rect.Location = new Point(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y));
            rect.Size = new Size(Math.Abs(pt1.X - pt2.X), Math.Abs(pt1.Y - pt2.Y));
            if (Control.Bounds.Contains(Control.RectangleToClient(rect)))
                ControlPaint.DrawReversibleFrame(rect, Color.White, FrameStyle.Dashed);
        }

        /// <summary>
        /// Возвращает координаты выделения страницы
        /// </summary>
        private Rectangle PageSelection
        {
            get
            {
                if (curPagePoint.X == -1 || curPagePoint.Y == -1) return Rectangle.Empty;
                return new Rectangle(new Point(Math.Min(startPagePoint.X, curPagePoint.X), Math.Min(startPagePoint.Y, curPagePoint.Y)), new Size(Math.Abs(startPagePoint.X - curPagePoint.X), Math.Abs(startPagePoint.Y - curPagePoint.Y)));
            }
        }
    }
}
