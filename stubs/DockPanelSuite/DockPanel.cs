// Stand-in for DockPanelSuite (WeifenLuo.WinFormsUI.Docking): DockPanel, a panel laying out DockContent forms:
// documents as tabs of a TabControl in the centre (a close button closes the selected one), side windows in
// panels docked at their side with a splitter, stacked and each under a caption with a close button, and
// auto-hide windows as buttons on a strip at their side that slide the window out over the panel.
// DockPaneFactory places a content at a given side.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>Places contents in the panes of a DockPanel.</summary>
    public class DockPaneFactory
    {
        readonly DockPanel dockPanel;

        internal DockPaneFactory(DockPanel dockPanel)
        {
            this.dockPanel = dockPanel;
        }

        /// <summary>Puts the content in a pane of its own at the given place, shown or hidden.</summary>
        public void CreateDockPane(DockContent content, DockState dockState, bool show)
        {
            // The method returns nothing here and makes no pane object. In DockPanelSuite the
            // factory's CreateDockPane returns the new DockPane.
            dockPanel.Place(content, dockState, show);
        }
    }

    /// <summary>A panel holding document tabs and docked windows.</summary>
    public class DockPanel : Panel
    {
        static readonly DockStyle[] Sides = { DockStyle.Left, DockStyle.Right, DockStyle.Top, DockStyle.Bottom };

        readonly Panel documentArea = new Panel { Dock = DockStyle.Fill };
        readonly TabControl documentTabs = new TabControl { Dock = DockStyle.Fill, ShowToolTips = true, Visible = false };
        readonly Label closeButton = new Label { Text = "×", Size = new Size(18, 18), TextAlign = ContentAlignment.MiddleCenter, BorderStyle = BorderStyle.FixedSingle, Visible = false };
        readonly Dictionary<DockStyle, Panel> sidePanels = new Dictionary<DockStyle, Panel>();
        readonly Dictionary<DockStyle, Splitter> splitters = new Dictionary<DockStyle, Splitter>();
        readonly Dictionary<DockStyle, Panel> strips = new Dictionary<DockStyle, Panel>();
        readonly Dictionary<DockStyle, double> portions = new Dictionary<DockStyle, double>();
        DockContent activeDocument;
        DockContent activeAutoHideContent;

        public DockPanel()
        {
            DockPaneFactory = new DockPaneFactory(this);
            closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            closeButton.Click += (sender, e) =>
            {
                if (activeDocument != null)
                {
                    activeDocument.CloseContent();
                }
            };
            // Mono's TabControl takes the strip's height from the first tab's text: a nameless document would leave it a few pixels high.
            documentTabs.ItemSize = new Size(0, documentTabs.Font.Height + 7);
            documentTabs.SelectedIndexChanged += (sender, e) => UpdateActiveDocument();
            documentArea.Controls.Add(closeButton);
            documentArea.Controls.Add(documentTabs);
            Controls.Add(documentArea);
            foreach (DockStyle s in Sides)
            {
                portions[s] = 0.25;
                Panel panel = new Panel { Dock = s, Visible = false };
                panel.Layout += (sender, e) => LayoutPanes(panel, s);
                Splitter splitter = new Splitter { Dock = s, Visible = false };
                splitter.SplitterMoved += (sender, e) =>
                    portions[s] = (double)Extent(panel.Size, s) / Math.Max(1, Extent(ClientSize, s));
                Panel strip = new Panel { Dock = s, Visible = false, Size = new Size(24, 24) };
                Controls.Add(splitter);
                Controls.Add(panel);
                Controls.Add(strip);
                sidePanels[s] = panel;
                splitters[s] = splitter;
                strips[s] = strip;
            }
        }

        public DockPaneFactory DockPaneFactory { get; private set; }

        /// <summary>Colour of the document area when no document is open.</summary>
        public Color DockBackColor
        {
            get { return documentArea.BackColor; }
            set { documentArea.BackColor = value; }
        }

        /// <summary>Width of the right side windows as a fraction of the panel.</summary>
        public double DockRightPortion
        {
            get { return portions[DockStyle.Right]; }
            set
            {
                // Any value is stored and always read as a fraction of the panel's width.
                // DockPanelSuite throws ArgumentOutOfRangeException for zero or less, and reads a
                // value above 1 as a width in pixels.
                portions[DockStyle.Right] = value;
                UpdateSideSizes();
            }
        }

        /// <summary>The document of the selected tab, or null.</summary>
        public DockContent ActiveDocument
        {
            get { return activeDocument; }
        }

        /// <summary>Raised when the selected tab's content has become the active document.</summary>
        public event EventHandler ActiveDocumentChanged;

        /// <summary>The auto-hide window slid out, or null; setting an auto-hide content slides it out, null slides it back.</summary>
        public DockContent ActiveAutoHideContent
        {
            get { return activeAutoHideContent; }
            set
            {
                if (value != null && (value.DockPanel != this || value.DockHandler.IsHidden || SideOf(value.DockState, true) == DockStyle.None))
                {
                    // This stub quietly turns a content that is not an auto-hide window of this
                    // panel into null. DockPanelSuite throws InvalidOperationException for such a
                    // value instead.
                    value = null;
                }
                if (activeAutoHideContent != null && activeAutoHideContent.DockHandler.Host != null)
                {
                    activeAutoHideContent.DockHandler.Host.Visible = false;
                }
                activeAutoHideContent = value;
                if (value != null)
                {
                    PlaceAutoHideWindow();
                    value.DockHandler.Host.Visible = true;
                    value.DockHandler.Host.BringToFront();
                }
            }
        }

        /// <summary>Takes the content out of the panel.</summary>
        public void RemoveContent(DockContent content)
        {
            DockContentHandler h = content.DockHandler;
            if (h.DockPanel != this)
            {
                return;
            }
            if (activeAutoHideContent == content)
            {
                activeAutoHideContent = null;
            }
            if (activeDocument == content)
            {
                activeDocument = null;
            }
            Detach(content);
            h.DockPanel = null;
            h.DockState = DockState.Unknown;
            h.IsHidden = false;
            content.TextChanged -= ContentTextChanged;
            UpdateLayoutState();
        }

        /// <summary>Puts the content at the given place of this panel (Unknown: where it is, else the first allowed area), shown or hidden.</summary>
        internal void Place(DockContent content, DockState state, bool show)
        {
            DockContentHandler h = content.DockHandler;
            if (h.DockPanel != this)
            {
                if (h.DockPanel != null)
                {
                    h.DockPanel.RemoveContent(content);
                }
                h.DockPanel = this;
                content.TextChanged += ContentTextChanged;
            }
            if (state == DockState.Unknown)
            {
                state = h.DockState != DockState.Unknown ? h.DockState : FirstAllowedState(content.DockAreas);
            }
            if (state != h.DockState || h.Host == null)
            {
                if (activeAutoHideContent == content)
                {
                    activeAutoHideContent = null;
                }
                Detach(content);
                h.DockState = state;
                Attach(content);
            }
            h.IsHidden = !show;
            content.Visible = show;
            if (state == DockState.Document)
            {
                TabPage page = (TabPage)h.Host;
                if (!show)
                {
                    RemovePage(page);
                }
                else if (!documentTabs.TabPages.Contains(page))
                {
                    documentTabs.TabPages.Add(page);
                }
            }
            else if (SideOf(state, true) != DockStyle.None)
            {
                h.Host.Visible = false;
                if (activeAutoHideContent == content && !show)
                {
                    activeAutoHideContent = null;
                }
                foreach (Control button in strips[SideOf(state, true)].Controls)
                {
                    if (button.Tag == content)
                    {
                        button.Visible = show;
                    }
                }
            }
            else
            {
                h.Host.Visible = show;
            }
            UpdateLayoutState();
        }

        internal void ActivateContent(DockContent content)
        {
            DockContentHandler h = content.DockHandler;
            if (h.DockState == DockState.Document)
            {
                documentTabs.SelectedTab = (TabPage)h.Host;
                UpdateActiveDocument();
            }
            else if (SideOf(h.DockState, true) != DockStyle.None)
            {
                ActiveAutoHideContent = content;
            }
            else
            {
                content.Focus();
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // In an MDI container the MDI client fills the same area: stay in front of it.
            Form form = Parent as Form;
            if (form != null && form.IsMdiContainer)
            {
                BringToFront();
            }
        }

        protected override void OnResize(EventArgs eventargs)
        {
            UpdateSideSizes();
            base.OnResize(eventargs);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            PlaceAutoHideWindow();
        }

        static DockStyle SideOf(DockState state, bool autoHide)
        {
            switch (state)
            {
                case DockState.DockLeft: return autoHide ? DockStyle.None : DockStyle.Left;
                case DockState.DockRight: return autoHide ? DockStyle.None : DockStyle.Right;
                case DockState.DockTop: return autoHide ? DockStyle.None : DockStyle.Top;
                case DockState.DockBottom: return autoHide ? DockStyle.None : DockStyle.Bottom;
                case DockState.DockLeftAutoHide: return autoHide ? DockStyle.Left : DockStyle.None;
                case DockState.DockRightAutoHide: return autoHide ? DockStyle.Right : DockStyle.None;
                case DockState.DockTopAutoHide: return autoHide ? DockStyle.Top : DockStyle.None;
                case DockState.DockBottomAutoHide: return autoHide ? DockStyle.Bottom : DockStyle.None;
                default: return DockStyle.None;
            }
        }

        static DockState FirstAllowedState(DockAreas areas)
        {
            if ((areas & DockAreas.Document) != 0) return DockState.Document;
            if ((areas & DockAreas.DockLeft) != 0) return DockState.DockLeft;
            if ((areas & DockAreas.DockRight) != 0) return DockState.DockRight;
            if ((areas & DockAreas.DockTop) != 0) return DockState.DockTop;
            return DockState.DockBottom;
        }

        static int Extent(Size size, DockStyle side)
        {
            return side == DockStyle.Left || side == DockStyle.Right ? size.Width : size.Height;
        }

        /// <summary>Makes the host of the content for its DockState: a tab page, or a pane with a caption.</summary>
        void Attach(DockContent content)
        {
            DockContentHandler h = content.DockHandler;
            if (h.DockState == DockState.Document)
            {
                TabPage page = new TabPage(content.Text) { Tag = content, ToolTipText = content.ToolTipText };
                page.Controls.Add(content);
                h.Host = page;
                return;
            }
            Panel pane = new Panel { Tag = content, BorderStyle = BorderStyle.FixedSingle, Visible = false };
            Panel caption = new Panel { Dock = DockStyle.Top, Height = 20, BackColor = SystemColors.ActiveCaption };
            Label title = new Label { Dock = DockStyle.Fill, Text = content.Text, TextAlign = ContentAlignment.MiddleLeft, ForeColor = SystemColors.ActiveCaptionText };
            Label close = new Label { Dock = DockStyle.Right, Width = 20, Text = "×", TextAlign = ContentAlignment.MiddleCenter, BackColor = SystemColors.Control };
            close.Click += (sender, e) => content.CloseContent();
            title.Click += (sender, e) => content.Focus();
            caption.Controls.Add(title);
            caption.Controls.Add(close);
            pane.Controls.Add(content);
            pane.Controls.Add(caption);
            h.Host = pane;
            DockStyle autoHideSide = SideOf(h.DockState, true);
            if (autoHideSide == DockStyle.None)
            {
                sidePanels[SideOf(h.DockState, false)].Controls.Add(pane);
                return;
            }
            Controls.Add(pane);
            Panel strip = strips[autoHideSide];
            bool vertical = autoHideSide == DockStyle.Left || autoHideSide == DockStyle.Right;
            Label button = new Label { Tag = content, BorderStyle = BorderStyle.FixedSingle, Dock = vertical ? DockStyle.Top : DockStyle.Left };
            int length = TextRenderer.MeasureText(content.Text, button.Font).Width + 12;
            button.Size = vertical ? new Size(strip.Width, length) : new Size(length, strip.Height);
            button.Paint += (sender, e) =>
            {
                Rectangle area = button.ClientRectangle;
                if (vertical)
                {
                    e.Graphics.TranslateTransform(area.Width, 0);
                    e.Graphics.RotateTransform(90);
                    area = new Rectangle(0, 0, area.Height, area.Width);
                }
                using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    e.Graphics.DrawString(content.Text, button.Font, SystemBrushes.ControlText, area, format);
                }
            };
            button.Click += (sender, e) => ActiveAutoHideContent = activeAutoHideContent == content ? null : content;
            strip.Controls.Add(button);
            button.BringToFront();
        }

        /// <summary>Takes the content out of its host and drops the host.</summary>
        void Detach(DockContent content)
        {
            DockContentHandler h = content.DockHandler;
            if (h.Host == null)
            {
                return;
            }
            DockStyle autoHideSide = SideOf(h.DockState, true);
            if (autoHideSide != DockStyle.None)
            {
                foreach (Control button in strips[autoHideSide].Controls)
                {
                    if (button.Tag == content)
                    {
                        strips[autoHideSide].Controls.Remove(button);
                        button.Dispose();
                        break;
                    }
                }
            }
            TabPage page = h.Host as TabPage;
            if (page != null)
            {
                RemovePage(page);
            }
            else if (h.Host.Parent != null)
            {
                h.Host.Parent.Controls.Remove(h.Host);
            }
            h.Host.Controls.Remove(content);
            h.Host.Dispose();
            h.Host = null;
        }

        /// <summary>Removes a document tab, first selecting a neighbour if it is the selected one.</summary>
        void RemovePage(TabPage page)
        {
            int index = documentTabs.TabPages.IndexOf(page);
            if (index >= 0 && index == documentTabs.SelectedIndex && documentTabs.TabPages.Count > 1)
            {
                // Mono's TabControl leaves hidden the page it selects itself after removing the selected one.
                documentTabs.SelectedIndex = index > 0 ? index - 1 : 1;
            }
            else if (documentTabs.TabPages.Count == 1)
            {
                // Mono's TabControl, taking the focus of its last page, fails while that page is still selected.
                documentTabs.SelectedIndex = -1;
            }
            documentTabs.TabPages.Remove(page);
        }

        void ContentTextChanged(object sender, EventArgs e)
        {
            DockContent content = (DockContent)sender;
            Control host = content.DockHandler.Host;
            if (host is TabPage)
            {
                host.Text = content.Text;
            }
            else if (host != null)
            {
                foreach (Control caption in host.Controls)
                {
                    if (caption != content)
                    {
                        caption.Controls[0].Text = content.Text;
                    }
                }
                foreach (Panel strip in strips.Values)
                {
                    strip.Invalidate(true);
                }
            }
        }

        /// <summary>Makes the selected tab's content the active document: the previous one gets Deactivate, the new one Activated, then ActiveDocumentChanged.</summary>
        void UpdateActiveDocument()
        {
            DockContent selected = documentTabs.SelectedTab == null ? null : documentTabs.SelectedTab.Tag as DockContent;
            if (selected == activeDocument)
            {
                return;
            }
            DockContent previous = activeDocument;
            activeDocument = selected;
            if (previous != null)
            {
                previous.RaiseDeactivate();
            }
            if (selected != null)
            {
                selected.RaiseActivated();
            }
            if (ActiveDocumentChanged != null)
            {
                ActiveDocumentChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Shows the parts that hold something, and sets the active document.</summary>
        void UpdateLayoutState()
        {
            bool hasTabs = documentTabs.TabPages.Count > 0;
            documentTabs.Visible = closeButton.Visible = hasTabs;
            if (hasTabs)
            {
                closeButton.Location = new Point(documentArea.ClientSize.Width - closeButton.Width - 2, 1);
                closeButton.BringToFront();
            }
            foreach (DockStyle side in Sides)
            {
                bool shown = false;
                foreach (Control pane in sidePanels[side].Controls)
                {
                    shown |= !((DockContent)pane.Tag).DockHandler.IsHidden;
                }
                sidePanels[side].Visible = splitters[side].Visible = shown;
                bool buttons = false;
                foreach (Control button in strips[side].Controls)
                {
                    buttons |= !((DockContent)button.Tag).DockHandler.IsHidden;
                }
                strips[side].Visible = buttons;
                sidePanels[side].PerformLayout();
            }
            UpdateSideSizes();
            UpdateActiveDocument();
        }

        void UpdateSideSizes()
        {
            if (sidePanels.Count == 0)
            {
                return;
            }
            foreach (DockStyle side in Sides)
            {
                int extent = (int)(portions[side] * Extent(ClientSize, side));
                if (side == DockStyle.Left || side == DockStyle.Right)
                {
                    sidePanels[side].Width = extent;
                }
                else
                {
                    sidePanels[side].Height = extent;
                }
            }
        }

        /// <summary>Stacks the shown panes of a side: one above the other at the left and right, side by side at the top and bottom.</summary>
        static void LayoutPanes(Panel side, DockStyle dock)
        {
            List<Control> shown = new List<Control>();
            foreach (Control pane in side.Controls)
            {
                if (pane.Visible)
                {
                    shown.Add(pane);
                }
            }
            Size area = side.ClientSize;
            for (int i = 0; i < shown.Count; i++)
            {
                if (dock == DockStyle.Left || dock == DockStyle.Right)
                {
                    int height = area.Height / shown.Count;
                    shown[i].Bounds = new Rectangle(0, i * height, area.Width, height);
                }
                else
                {
                    int width = area.Width / shown.Count;
                    shown[i].Bounds = new Rectangle(i * width, 0, width, area.Height);
                }
            }
        }

        /// <summary>Puts the slid-out auto-hide window beside its strip, AutoHidePortion of the panel wide or high.</summary>
        void PlaceAutoHideWindow()
        {
            if (activeAutoHideContent == null || activeAutoHideContent.DockHandler.Host == null)
            {
                return;
            }
            DockStyle side = SideOf(activeAutoHideContent.DockState, true);
            Rectangle strip = strips[side].Bounds;
            int extent = (int)(activeAutoHideContent.AutoHidePortion * Extent(ClientSize, side));
            Rectangle bounds;
            switch (side)
            {
                case DockStyle.Left: bounds = new Rectangle(strip.Right, strip.Top, extent, strip.Height); break;
                case DockStyle.Right: bounds = new Rectangle(strip.Left - extent, strip.Top, extent, strip.Height); break;
                case DockStyle.Top: bounds = new Rectangle(strip.Left, strip.Bottom, strip.Width, extent); break;
                default: bounds = new Rectangle(strip.Left, strip.Top - extent, strip.Width, extent); break;
            }
            activeAutoHideContent.DockHandler.Host.Bounds = bounds;
        }
    }
}
