/*
 * Implements freehand drawing on the page. A left press inside the page starts a DrawLines stroke
 * with the current pen and adds it to the page at once. Each mouse move while the button is held
 * appends a point and redraws. Release thins the stroke's points and records the addition in the
 * action log. The stroke field exists only between press and release, and the inherited
 * isMouseDown flag makes the move and release handlers do nothing unless a press started a stroke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using DrawLib;
using MathLib;

namespace TalsaRa
{
    /// <summary>
    /// Класс работы с карандашом.
    /// </summary>
    internal sealed class DrawPenTool : DrawTool
    {
        /// <summary>
        /// Stroke being drawn; set on a left press inside the page and cleared to null after
        /// release logs it.
        /// </summary>
        private DrawLines drawLines;

        /// <summary>
        /// Конструктор класса работы с карандашом.
        /// </summary>
        public DrawPenTool() { }
        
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
            // Presses outside the page or with other buttons are ignored, so isMouseDown stays
            // false and the following moves and release do nothing.
            if (e.Button == MouseButtons.Left && Control.Page.Contains(p))
            {
                isMouseDown = true;
                drawLines = new DrawLines();
                drawLines.Pen = contr.Options.DrawOptions.Pen;
                drawLines.Add(ToDrawPoint(p));
                // The stroke is put on the page with its first point, so each move shows it
                // growing.
                Control.Page.Objects.Add(drawLines);
            }
        }

        /// <summary>
        /// Обработка отпускания кнопки мыши.
        /// </summary>
        /// <param name="sender">Источик вызова.</param>
        /// <param name="e">Аргументы события.</param>
        protected override void OnMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!Test()) return;
            Controller contr = Controller.GetController();
            if (isMouseDown)
            {
                isMouseDown = false;

                // Thinning pass: store is the index of the last kept point, and each interior
                // point within 20 units of it is marked for removal, otherwise it becomes the new
                // kept point; the first and last points are never marked. Example: points at
                // x=0,5,12,30,33 drop 5 and 12 (within 20 of 0), keep 30, and keep 33 as the
                // endpoint.
                int store = 0;
                List<PointF> forRemove = new List<PointF>();
                PointF[] hp = drawLines.HandlePoints;
                for (int i = 1; i < hp.Length - 1; i++)
                {
                    if (Math2D.GetDistance(hp[store], hp[i]) <= 20)
                        forRemove.Add(hp[i]);
                    else
                        store = i;
                }
                // Points are removed by value only after the scan over the hp snapshot has
                // finished.
                foreach(PointF p in forRemove)
                {
                    drawLines.Remove(p);
                }

                Control.Page.Update();

                // Logs the thinned stroke as an Add/Object action for the active document and the
                // current page.
                contr.Log.AddAction(new ActionRecord(contr.Application.ActiveDocument.ID, Control.Page.ID,
                        System.DateTime.Now, new ActionCommand[] { ActionCommand.Add, ActionCommand.Object }, new object[] { new DrawObject[] { drawLines } }), true);
                drawLines = null;
            }
        }

        /// <summary>
        /// Обработка движения кнопки мыши.
        /// </summary>
        /// <param name="sender">Источик вызова.</param>
        /// <param name="e">Аргументы события.</param>
        protected override void OnMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!Test()) return;            
            Point p = ToScrollPoint(e.Location);
            SetCursor(p);
            Controller contr = Controller.GetController(); 
            if (isMouseDown)
            {
                // Every move while held appends a point with no spacing check; the thinning on
                // release removes the dense ones.
                drawLines.Add(ToDrawPoint(p));
                Control.Page.Update();
            }
        }
    }
}
