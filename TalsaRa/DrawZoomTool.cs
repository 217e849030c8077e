using System;
using System.Windows.Forms;
using System.Drawing;

using DrawLib;

namespace TalsaRa
{
    /// <summary>
    /// Клас работы с масштабом.
    /// </summary>
    internal sealed class DrawZoomTool : DrawTool
    {
        private bool zoomIn;

        /// <summary>
        /// Событие изменение маcштаба страници.
        /// </summary>
        public event EventHandler ZoomChanged;

        /// <summary>
        /// Конструктор класса работы с масштабом.
        /// </summary>
        /// <param name="zoomIn">Признак увеличения масштаба.</param>
        /// <param name="scaleFactor">Масштабирующий коэффициент.</param>
        public DrawZoomTool(bool zoomIn, float scaleFactor)
        {
            ScaleFactor = scaleFactor;
            this.zoomIn = zoomIn;
        }

        /// <summary>
        /// Обработка нажатия кнопки мыши.
        /// </summary>
        /// <param name="sender">Источик вызова.</param>
        /// <param name="e">Аргументы события.</param>
        protected override void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!Test()) return;            
            Controller contr = Controller.GetController();
            Point p = ToScrollPoint(e.Location);
            if (e.Button == MouseButtons.Left && Control.Page.Contains(p))
            {
                if (zoomIn)
                    ZoomIn();
                else
                    ZoomOut();
            }
        }

        /// <summary>
        /// Обработка движения кнопки мыши.
        /// </summary>
        /// <param name="sender">Источик вызова.</param>
        /// <param name="e">Аргументы события.</param>
        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            Point p = ToScrollPoint(e.Location);
            SetCursor(p);
        }

        /// <summary>
        /// Получить/установить множитель масштабирования.
        /// </summary>
        public float ScaleFactor { get; set; }

        /// <summary>
        /// Увеличить масштаб.
        /// </summary>
        void ZoomIn()
        {
            Controller contr = Controller.GetController();
            DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
            
            if ((doc.ViewScale + ScaleFactor) * 100 < 10000)
            {
                doc.ViewScale = doc.ViewScale + ScaleFactor;
                if(ZoomChanged != null)
                    ZoomChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Уменьшить масштаб.
        /// </summary>
        void ZoomOut()
        {
            Controller contr = Controller.GetController();
            DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
            
            if ((doc.ViewScaleX - ScaleFactor) * 100 > 1 && (doc.ViewScaleY - ScaleFactor) * 100 > 1)
            {
                doc.ViewScale = doc.ViewScale - ScaleFactor;
                if(ZoomChanged != null)
                    ZoomChanged(this, new EventArgs());
            }
        }
    }
}
