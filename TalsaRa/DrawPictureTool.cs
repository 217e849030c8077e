/*
 * A drawing tool that places the picture held in Image onto the page by dragging. A left press
 * inside the page starts a drag. The first move creates a DrawImage from a copy of Image with the
 * current pen and fill options and adds it to the page. Later moves resize it to the rectangle
 * between the press point and the pointer, in page coordinates. Release logs the object as an
 * Add/Object action for the active document and forgets it, so the next drag makes a new one.
 * Image must be set before a drag starts.
 */
namespace TalsaRa
{
    using DrawLib;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Класс, представляющий инструмент рисования изображения
    /// </summary>
    internal sealed class DrawPictureTool : DrawTool
    {
        private DrawImage drawImage;
        private Point startPagePoint = new Point(-1, -1);
        private Point curPagePoint = new Point(-1, -1);


        /// <summary>
        /// The rectangle is normalized so that dragging up or left also works: start (50,40) and
        /// current (20,70) give X 20, Y 40 and size 30×30. It is Empty while curPagePoint still
        /// holds -1.
        /// </summary>
        private Rectangle PageSelection
        {
            get
            {
                if (curPagePoint.X == -1 || curPagePoint.Y == -1)
                    return Rectangle.Empty;
                else
                    return new Rectangle(new Point(Math.Min(startPagePoint.X, curPagePoint.X),
                                                   Math.Min(startPagePoint.Y, curPagePoint.Y)),
                                         new Size(Math.Abs(curPagePoint.X - startPagePoint.X),
                                                  Math.Abs(curPagePoint.Y - startPagePoint.Y)));
            }
        }

        public DrawPictureTool()
            : base()
        { }

        /// <summary>
        /// Получает или устанавливает изображения для вставки
        /// </summary>
        public Image Image { get; set; }

        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (!Test())
                return;

            Controller controller = Controller.GetController();
            Point dp = ToScrollPoint(e.Location);

            if (e.Button == MouseButtons.Left && Control.Page.Contains(dp))
            {
                isMouseDown = true;
                // The press point is stored in page coordinates, after the scroll offset is
                // applied.
                startPagePoint = ToDrawPoint(dp);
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
                // If there was no move between press and release, nothing was created, so nothing
                // is logged.
                if (drawImage != null)
                {
                    //добавление операции в лог действий
                    controller.Log.AddAction(new ActionRecord(controller.Application.ActiveDocument.ID,
                                                              Control.Page.ID, DateTime.Now,
                                                              new ActionCommand[] { ActionCommand.Add, ActionCommand.Object },
                                                              new DrawObject[][] { new DrawObject[] { drawImage } }),
                                             true);
                }
                drawImage = null;
            }

        }

        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!Test())
                return;

            Point dp = ToScrollPoint(e.Location);
            SetCursor(dp);

            Controller controller = Controller.GetController();

            if (isMouseDown)
            {
                curPagePoint = ToDrawPoint(dp);
                Rectangle selection = PageSelection;

                if (drawImage == null)
                {
                    drawImage = new DrawImage(new Bitmap(Image));
                    drawImage.Pen = controller.Options.DrawOptions.Pen;
                    drawImage.Filled = controller.Options.DrawOptions.IsFillFigure;
                    // The first rectangle may have no width or height. Each zero side is raised to
                    // 1, so the new object never has empty bounds.
                    if (selection.Width == 0)
                        selection.Width = 1;
                    if (selection.Height == 0)
                        selection.Height = 1;
                    drawImage.Bounds = selection;
                    Control.Page.Objects.Add(drawImage);
                }
                else
                    if (selection.Width > 0 && selection.Height > 0)
                    {
                        drawImage.Bounds = selection;
                        Control.Page.Update();
                    }
            }
        }
    }
}
