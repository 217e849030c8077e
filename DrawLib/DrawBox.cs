/*
 * Shows a DrawPage. In Normal mode the page is drawn at its Location, scale and rotation in a
 * scrolling area (the scroll coordinates the Draw*Tool classes convert from), with the handles of
 * the selected shapes and the selected region; the tools handle the mouse and key events of the
 * control. In Zoom mode the whole page, turned as shown, is fitted into the control. The control redraws itself
 * when the page reports a change.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ToolkitLib;

namespace DrawLib
{
    public enum DrawSizeMode
    {
        /// <summary>
        /// The page at its own location and view scale, scrolled.
        /// </summary>
        Normal,

        /// <summary>
        /// The whole page fitted into the control, keeping its proportions.
        /// </summary>
        Zoom,
    }

    public class DrawBox : ScrollableControl
    {
        DrawPage page;
        DrawSizeMode sizeMode;

        public DrawBox()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            SelectionStyle = new DrawHandleSelectionStyle();
            AutoScroll = true;
        }

        /// <summary>
        /// The page shown, or null.
        /// </summary>
        public DrawPage Page
        {
            get { return page; }
            set
            {
                if (page != null)
                {
                    page.Changed -= PageChanged;
                    page.Updated -= PageChanged;
                    page.SizeChanged -= PageChanged;
                    page.ScaleChanged -= PageChanged;
                }
                page = value;
                if (page != null)
                {
                    page.Changed += PageChanged;
                    page.Updated += PageChanged;
                    page.SizeChanged += PageChanged;
                    page.ScaleChanged += PageChanged;
                }
                UpdateView();
            }
        }

        public DrawSizeMode SizeMode
        {
            get { return sizeMode; }
            set
            {
                sizeMode = value;
                AutoScroll = value == DrawSizeMode.Normal;
                UpdateView();
            }
        }

        /// <summary>
        /// Draws the marks around the selected shapes.
        /// </summary>
        public DrawSelectionStyle SelectionStyle { get; set; }

        void PageChanged(object sender, EventArgs e)
        {
            this.InvokeIfNeeded(UpdateView);
        }

        void UpdateView()
        {
            if (sizeMode == DrawSizeMode.Normal)
            {
                RectangleF bounds = page == null ? RectangleF.Empty : page.GetViewBounds();
                AutoScrollMinSize = new Size((int)Math.Ceiling(Math.Max(bounds.Right, 0)), (int)Math.Ceiling(Math.Max(bounds.Bottom, 0)));
            }
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            // Let go of the page's events, so the page does not keep a closed box alive.
            if (disposing)
                Page = null;
            base.Dispose(disposing);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (page == null)
                return;
            Graphics g = e.Graphics;
            // libgdiplus turns the window's clip into a mask in page units, too big when zoomed out and turned: nothing would be drawn.
            g.ResetClip();
            if (sizeMode == DrawSizeMode.Zoom)
            {
                // The page as shown (turned by its rotation), fitted.
                RectangleF bounds = page.GetViewBounds();
                float scale = Math.Min(ClientSize.Width / bounds.Width, ClientSize.Height / bounds.Height);
                g.TranslateTransform((ClientSize.Width - bounds.Width * scale) / 2, (ClientSize.Height - bounds.Height * scale) / 2);
                g.ScaleTransform(scale, scale);
                g.TranslateTransform(-bounds.X, -bounds.Y);
                using (Matrix matrix = page.GetViewMatrix())
                    g.MultiplyTransform(matrix);
                page.Draw(g);
                return;
            }
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            using (Matrix matrix = page.GetViewMatrix())
                g.MultiplyTransform(matrix);
            page.Draw(g);
            foreach (DrawObject drawObject in page.SelectedObjects)
                SelectionStyle.Draw(g, drawObject);
            if (!page.SelectedRegion.IsEmpty)
            {
                using (Pen pen = new Pen(Color.Gray, 0))
                {
                    pen.DashStyle = DashStyle.Dash;
                    g.DrawRectangle(pen, page.SelectedRegion);
                }
            }
        }
    }
}
