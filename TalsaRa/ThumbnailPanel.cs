using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using DrawLib;
using ToolkitLib;

namespace TalsaRa
{ 
    /// <summary>
    /// A panel containing small images to work with drawing document, 
    /// allows user to select the current document page, delete, copy and paste pages.
    /// </summary>
    public sealed class ThumbnailPanel : UserControl
    {    
        private const int constScrollBarWidth = 15;
        private const int constNumberSpace = 7;
        private const int constSmallMargin = 2;
        private DrawDoc doc = null;

        /// <summary>
        /// Occurs when the cursor enters a page image.
        /// </summary>
        public event EventHandler ImageMouseEnter;

        /// <summary>
        /// Occurs when the cursor leaves a page image.
        /// </summary>
        public event EventHandler ImageMouseLeave;

        private Font numberFont = new Font("Arial", 9f, FontStyle.Bold);

        public ThumbnailPanel()
        {
            // Auto scrolling
            this.AutoScroll = true;
            this.ResizeRedraw = true;
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.UserPaint, true);

            // Background color
            this.BackColor = SystemColors.Window;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.ViewMode = DirectionMode.Vertical;

            // Set default margin
            this.AutoScrollMargin = new Size(10, 10);

            // Construct DrawBoxCollection
            this.DrawBoxes = new DrawBoxCollection(this);
        }
       
        /// <summary>
        /// Gets the value indicating whether images aligns horizontally or vertically.
        /// </summary>
        public DirectionMode ViewMode { get; set; }

        /// <summary>
        /// Gets the collection of controls for drawing page images
        /// </summary>
        public DrawBoxCollection DrawBoxes { get; private set; }

        /// <summary>
        /// Inserts a range of DrawPage objects into DrawBoxes list.
        /// </summary>
        private void InsertDrawBoxRange(int index, DrawPage[] pages)
        {
            // Create array of DrawImageBox for specified range
            DrawPicBox[] box = new DrawPicBox[pages.Length];
            for (int i = 0; i < pages.Length; i++)
            {
                box[i] = new DrawPicBox();

                // Associate with Image
                box[i].Page = pages[i];
                box[i].SizeMode = DrawSizeMode.Zoom;

                // Attach events
                box[i].MouseClick += DrawBoxMouseClick;
                box[i].MouseEnter += DrawBoxMouseEnter;
                box[i].MouseLeave += DrawBoxMouseLeave;
                box[i].ContextMenuStrip = Toolkit.CreateDrawPageContextMenu();
                box[i].ContextMenuStrip.Opened += (sender, e) =>
                    {
                        var cms = sender as ContextMenuStrip;
                        var pic = cms.SourceControl as DrawPicBox;

                        // Check whether Ctrl is pressed
                        if (ModifierKeys != Keys.Control)
                        {
                            // Change the active page
                            Document.ActivePage = pic.Page;
                        }
                        else
                        {
                            Document.SelectedPageIndices.Add(Document.Pages.IndexOf(pic.Page));
                        }
                    };

                // Remove events
                box[i].Disposed += (sender, e) =>
                    {
                        DrawPicBox pic = sender as DrawPicBox;
                        if (pic != null)
                        {
                            pic.MouseClick -= this.DrawBoxMouseClick;
                            pic.MouseEnter -= this.DrawBoxMouseEnter;
                            pic.MouseLeave -= this.DrawBoxMouseLeave;
                        }
                    };
            } 

            // Insert at index position
            DrawBoxes.InsertRange(index, box); 
        }

        private void DrawBoxMouseClick(object sender, MouseEventArgs e)
        {
            DrawPicBox pb = sender as DrawPicBox;

            // Check whether Ctrl is pressed
            if (ModifierKeys != Keys.Control)
            {
                // Change the active page
                Document.ActivePage = pb.Page;
            }
            else
            {
                Document.SelectedPageIndices.Add(Document.Pages.IndexOf(pb.Page));
            }
        }

        /// <summary>
        /// Remembers the index of the image under the cursor and raises ImageMouseEnter.
        /// </summary>
        private void DrawBoxMouseEnter(object sender, System.EventArgs e)
        {
            DrawPicBox db = sender as DrawPicBox;
            this.Tag = DrawBoxes.IndexOf(db);
            
            // Raise ImageMouseEnter
            if (ImageMouseEnter != null)
            {
                ImageMouseEnter(this, e);
            }
        }

        /// <summary>
        /// Raises ImageMouseLeave when the cursor leaves the bounds of an image.
        /// </summary>
        private void DrawBoxMouseLeave(object sender, EventArgs e)
        {
            // Raise ImageMouseLeave
            if (ImageMouseLeave != null)
            {
                ImageMouseLeave(this, e);
            }
        }

        /// <summary>
        /// Removes DrawImageBox, representing current document page, from the collection
        /// </summary>
        private void RemoveDrawBoxAt(int index)
        {
            DrawBoxes.RemoveAt(index);
            this.Controls.RemoveAt(index);
        }

        /// <summary>
        /// Responses to event active document page index changed.
        /// </summary>
        private void DocumentActivePageIndexChanged(object sender1, EventArgs e1)
        {
            this.InvokeIfNeeded(() =>
                {
                    this.Invalidate();
                    this.ScrollIntoView();
                });
        }

        /// <summary>
        /// Responses to event document data changed.
        /// </summary>
        private void DocumentChanged(object sender, DrawDocEventArgs e)
        {
            this.InvokeIfNeeded((e1) =>
                {
                    if (e1.State == DrawDocState.Modified)
                    {
                        foreach (int index in e1.Indices)
                        {
                            DrawBoxes[index].Page = Document.Pages[index];
                        }
                    }
                    else if (e1.State == DrawDocState.Inserted)
                    {
                        if (Document.Pages.Count > DrawBoxes.Count)
                        {
                            this.InsertDrawBoxRange(e1.Indices[0], Document.Pages.GetRange(e1.Indices[0], e1.Indices[1]).ToArray());
                            this.UpdateImages();
                        }
                    }
                    else if (e1.State == DrawDocState.Removed)
                    {
                        foreach (int index in e1.Indices)
                        {
                            RemoveDrawBoxAt(index);
                        }
                        this.UpdateImages();
                    }
                    else if (e1.State == DrawDocState.Cleared)
                    {
                        this.DrawBoxes.Clear();
                        this.Controls.Clear();
                    }

                    this.Invalidate();
                }, e);
        }

        /// <summary>
        /// Gets or sets the document containing image pages.
        /// </summary>
        public DrawDoc Document
        {
            get
            {
                return doc;
            }
            set
            {
                // Leave the events of the document shown so far
                if (doc != null)
                {
                    doc.ActivePageIndexChanged -= this.DocumentActivePageIndexChanged;
                    doc.Changed -= this.DocumentChanged;
                }
                doc = value;

                // Clear thumbnails and resources
                try
                {
                    this.Controls.Clear();
                }
                catch (Exception) { }
                foreach (DrawPicBox pb in this.DrawBoxes)
                {
                    pb.Dispose();
                }
                this.DrawBoxes.Clear();

                if (value != null)
                {
                    // Add thumbnails
                    this.InsertDrawBoxRange(0, value.Pages.ToArray());
                    
                    // Sign up events
                    Document.ActivePageIndexChanged += this.DocumentActivePageIndexChanged;
                    Document.Changed += this.DocumentChanged;

                    UpdateImages();
                }

                this.Invalidate();
            }
        }
       
        /// <summary>
        /// Rearranges image boxes bounds according to its controls
        /// </summary>
        private void ArrangeImageBoxes()
        {
            if (DrawBoxes.Count > 0)
            {
                Point loc = Point.Empty;
                Size size = Size.Empty;

                if (ViewMode == DirectionMode.Horizontal)
                {
                    size.Height = this.Height / 2;
                    size.Width = Math.Min((Int16.MaxValue - (2 * this.AutoScrollMargin.Width + constNumberSpace) * DrawBoxes.Count)
                                            / DrawBoxes.Count, 3 * size.Height / 4);
                    loc.Y = (this.Height - size.Height - constScrollBarWidth) / 2;
                }
                else
                {
                    size.Width = this.Width / 2;
                    size.Height = Math.Min((Int16.MaxValue - 2 * this.AutoScrollMargin.Height * DrawBoxes.Count)
                                            / DrawBoxes.Count, 3 * size.Width / 4);
                    loc.X = constNumberSpace + (this.Width - size.Width - constScrollBarWidth) / 2;
                }

                for (int i = 0; i < DrawBoxes.Count; i++)
                {
                    if (ViewMode == DirectionMode.Horizontal)
                    {
                        loc.X = (i == 0) ? this.AutoScrollMargin.Width + constNumberSpace :
                           DrawBoxes[i - 1].Right + 2 * this.AutoScrollMargin.Width + constNumberSpace;
                    }
                    else
                    {
                        loc.Y = (i == 0) ? this.AutoScrollMargin.Height : DrawBoxes[i - 1].Bottom + 2 * this.AutoScrollMargin.Height;
                    }

                    DrawBoxes[i].Location = loc;
                    DrawBoxes[i].Size = size;
                }
            }
        }

        #region Rendering functions

        /// <summary>
        /// Renders the control with thumbnails according to the changes.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.Controls.Count > 0)
            {
                var pt = new PointF(constSmallMargin, constSmallMargin);
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    Control dr = this.Controls[i];
                    string number = (i + 1).ToString(CultureInfo.InvariantCulture);

                    // Paint Border
                    e.Graphics.DrawRectangle(Pens.Black, dr.Location.X - 1, dr.Location.Y - 1, dr.Width + 1, dr.Height + 1);

                    e.Graphics.DrawLines(new Pen(Color.DarkGray, 2F), new Point[] {
                        new Point(dr.Left + 1, dr.Bottom + 2),
                        new Point(dr.Right + 2, dr.Bottom + 2),
                        new Point(dr.Right + 2, dr.Top + 1)
                    });

                    // Paint Number
                    if (ViewMode == DirectionMode.Horizontal)
                    {
                        pt.X = dr.Left - 2;
                    }
                    else
                    {
                        pt.Y = dr.Top;
                    }
                    using (Pen pen = CreateFontNumberPen())
                    {
                        e.Graphics.DrawString(number, this.numberFont, pen.Brush, pt);
                    }
                }

                // Draw selected
                if (Document != null)
                {
                    try
                    {
                        foreach (int index in this.Document.SelectedPageIndices)
                        {
                            var dr = this.Controls[index];
                            e.Graphics.DrawRectangle(Pens.Blue, dr.Left - 3, dr.Top - 3, dr.Width + 6, dr.Height + 6);
                        }
                    }
                    catch (ArgumentOutOfRangeException) { }
                }
            }
        }

        /// <summary>
        /// Returns the pen for paint Image # on the DocumentImageBox
        /// </summary>
        private Pen CreateFontNumberPen()
        {
            Color c = this.BackColor;
            return new Pen(Color.FromArgb((255 - c.R), (255 - c.G), (255 - c.B)));
        }

        /// <summary>
        /// Updates the all DrawImageBoxes, needs to be call in case of inserting or deleting an image box.
        /// </summary>
        public void UpdateImages()
        {
            this.Controls.Clear();
            this.Controls.AddRange(DrawBoxes.ToArray());
            ArrangeImageBoxes();

            this.ScrollIntoView();
        }

        /// <summary>
        /// Ensures that the document page, represented by image box, is visible in the clients area.
        /// </summary>
        public void ScrollIntoView()
        {
            if (Document != null && Document.ActivePageIndex >= 0 && Document.ActivePageIndex < this.DrawBoxes.Count)
            {
                this.ScrollControlIntoView(this.DrawBoxes[Document.ActivePageIndex]);
            }
        }
        #endregion

        #region Enums
        /// <summary>
        /// Represents the direction of images
        /// </summary>
        public enum DirectionMode
        {
            /// <summary>
            /// Images are placed as Row.
            /// </summary>
            Horizontal = 0,

            /// <summary>
            /// Images are placed as Column.
            /// </summary>
            Vertical = 1
        }
        #endregion
    }
}
