/*
 * A drawing tool that adds text by dragging out a RichTextBox over the page and turning its text
 * into a DrawString. The first move of a left-button drag creates the box as a child of the
 * drawing control, and each later move resizes it to the dragged rectangle. Release focuses the
 * box and hooks its events. Losing focus, pressing Escape or disposing the tool calls
 * CreateString, which discards an empty box or else builds a DrawString at the box's page position
 * with the current font and pen, logs it and adds it to the page. isCreateBox makes each box be
 * committed only once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DrawLib;

namespace TalsaRa
{
    /// <summary>
    /// Класс, представляющий инструмент рисования текста
    /// </summary>
    internal sealed class DrawStringTool : DrawTool
    {


        private Point startPoint = new Point(-1, -1);
        private Point curPoint = new Point(-1, -1);
        private DrawString drawString;
        private bool isCreateBox;
        /// <summary>
        /// Lets the page be marked changed only on the first edit of each box.
        /// </summary>
        private bool isTextChanged;


        /// <summary>
        /// Works in scroll coordinates and is Empty while curPoint still holds -1. curPoint is
        /// updated on every move, not only during a drag.
        /// </summary>
        private Rectangle PageSelection
        {
            get
            {
                if (curPoint.X == -1 || curPoint.Y == -1)
                    return Rectangle.Empty;
                else
                    return new Rectangle(new Point(Math.Min(startPoint.X, curPoint.X),
                                                   Math.Min(startPoint.Y, curPoint.Y)),
                                         new Size(Math.Abs(startPoint.X - curPoint.X),
                                                  Math.Abs(startPoint.Y - curPoint.Y)));
            }
        }

        public DrawStringTool()
            : base()
        { }

        public override void Dispose()
        {
            // A box that is still open, held as child 0 of the control, is committed before the
            // tool goes away.
            if (Control != null && Control.Controls.Count > 0)
            {
                CreateString(Control.Controls[0]);
            }
            base.Dispose();
        }

        private void CreateString(Control control)
        {
            if (isCreateBox)
            {
                isCreateBox = false;

                // Empty text removes the box and adds nothing.
                if (string.IsNullOrEmpty(control.Text))
                {
                    Control.Controls.Remove(control);
                    return;
                }

                Controller controller = Controller.GetController();
                float fontSize;
                using (Graphics g = Graphics.FromHwnd(control.Handle))
                {
                    // Points become pixels at 72 per inch: a 12 pt font at DpiY 96 gives 16.
                    fontSize = g.DpiY * controller.Options.DrawOptions.Font.Size / 72;
                }
                // The box location is mapped from control to scroll to draw coordinates. The size
                // is taken as it is from the box.
                drawString = new DrawString(control.Text,
                                            (Font)controller.Options.DrawOptions.Font.Clone(),
                                            fontSize,
                                            new RectangleF(ToDrawPoint(ToScrollPoint(control.Location)), control.Size),
                                            null);
                drawString.Pen = controller.Options.DrawOptions.Pen;
                Control.Controls.Remove(control);

                // Without an active document the box is still removed, but no DrawString is logged
                // or added.
                if (controller.Application.ActiveDocument != null)
                {
                    //добавление операции в лог действий
                    controller.Log.AddAction(new ActionRecord(controller.Application.ActiveDocument.ID,
                                                              Control.Page.ID, DateTime.Now,
                                                              new ActionCommand[] { ActionCommand.Add, ActionCommand.Object },
                                                              new DrawObject[][] { new DrawObject[] { drawString } }),
                                             true);

                    Control.Page.Objects.Add(drawString);
                }
                drawString = null;
            }
        }

        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (!Test())
                return;

            startPoint = ToScrollPoint(e.Location);

            if (e.Button == MouseButtons.Left && Control.Page.Contains(startPoint))
            {
                isMouseDown = true;
            }


        }

        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
            // Runs on every release. CreateBox does nothing unless this drag created a box.
            CreateBox();
            isMouseDown = false;

        }

        private void CreateBox()
        {
            if (isCreateBox)
            {
                isTextChanged = false;

                // The box is expected to be child 0 of the control, as added by OnMouseMove
                // through Parent.
                Control.Controls[0].Focus();
                Control.Controls[0].LostFocus += (sender1, e1) =>
                {
                    CreateString(sender1 as Control);
                };

                Control.Controls[0].KeyDown += (sender1, e1) =>
                                {
                                    if (e1.KeyCode == Keys.Escape)
                                        CreateString(sender1 as Control);
                                };

                Control.Controls[0].TextChanged += (sender, e) =>
                {
                    if (!isTextChanged)
                    {
                        isTextChanged = true;
                        Control.Page.Change();
                    }
                };
            }
        }

        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            curPoint = ToScrollPoint(e.Location);
            SetCursor(curPoint);

            if (isMouseDown)
            {
                Controller controller = Controller.GetController();

                // Only the first move of a drag creates the box. Setting Parent adds it to
                // Control.Controls, which the later code reads as Controls[0].
                if (!isCreateBox)
                {
                    isCreateBox = true;
                    RichTextBox textBox = new RichTextBox();
                    textBox.ScrollBars = RichTextBoxScrollBars.Both;
                    textBox.WordWrap = false;
                    textBox.Location = e.Location;
                    textBox.Parent = Control;
                    textBox.Font = controller.Options.DrawOptions.Font;
                    textBox.BackColor = Control.Page.BackColor;
                    textBox.ForeColor = controller.Options.DrawOptions.Color;

                }

                // The selection is in scroll coordinates. Shifting it by AutoScrollPosition places
                // the box in the control's client area.
                Control.Controls[0].Bounds = new Rectangle(PageSelection.Location + new Size(Control.AutoScrollPosition), PageSelection.Size);
            }
        }

    }
}
