// Stand-in for DockPanelSuite (WeifenLuo.WinFormsUI.Docking): DockContent, a form hosted inside a DockPanel
// (not top-level, no border) as a document tab or a side window, and its DockContentHandler holding the
// docking state. Closing it removes it from its panel; with HideOnClose it is hidden instead.
using System;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>Docking state of one content.</summary>
    public class DockContentHandler
    {
        internal DockPanel DockPanel;
        internal DockState DockState = DockState.Unknown;
        internal Control Host;

        /// <summary>True while the content is placed in a panel but not shown.</summary>
        public bool IsHidden { get; internal set; }
    }

    /// <summary>A form shown inside a DockPanel.</summary>
    public class DockContent : Form
    {
        readonly DockContentHandler handler = new DockContentHandler();
        string toolTipText;

        public DockContent()
        {
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            Dock = DockStyle.Fill;
            DockAreas = DockAreas.Document | DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
            ShowHint = DockState.Unknown;
            AutoHidePortion = 0.25;
        }

        public DockContentHandler DockHandler
        {
            get { return handler; }
        }

        /// <summary>The panel the content is placed in, or null.</summary>
        public DockPanel DockPanel
        {
            get { return handler.DockPanel; }
        }

        public DockAreas DockAreas { get; set; }

        /// <summary>Closing the content hides it instead.</summary>
        public bool HideOnClose { get; set; }

        /// <summary>The place taken by Show(DockPanel) the first time.</summary>
        public DockState ShowHint { get; set; }

        /// <summary>Width (left/right) or height (top/bottom) of the slid-out auto-hide window, as a fraction of the panel.</summary>
        public double AutoHidePortion { get; set; }

        /// <summary>Tool tip of the document tab.</summary>
        public string ToolTipText
        {
            get { return toolTipText; }
            set
            {
                toolTipText = value;
                TabPage page = handler.Host as TabPage;
                if (page != null)
                {
                    page.ToolTipText = value;
                }
            }
        }

        /// <summary>Where the content is shown; setting it moves the content in its panel.</summary>
        public DockState DockState
        {
            get { return handler.DockState; }
            set
            {
                if (handler.DockPanel != null)
                {
                    handler.DockPanel.Place(this, value, !handler.IsHidden);
                }
                else
                {
                    handler.DockState = value;
                }
            }
        }

        /// <summary>True for the selected document tab, or a side window holding the focus.</summary>
        public bool IsActivated
        {
            get
            {
                if (handler.DockPanel == null || handler.IsHidden)
                {
                    return false;
                }
                return handler.DockState == DockState.Document ? handler.DockPanel.ActiveDocument == this : ContainsFocus;
            }
        }

        /// <summary>Places the content in the panel (the first time at ShowHint, else in the first allowed area) and shows it.</summary>
        public void Show(DockPanel dockPanel)
        {
            DockState state = handler.DockState;
            if (handler.DockPanel != dockPanel && state == DockState.Unknown)
            {
                state = ShowHint;
            }
            dockPanel.Place(this, state, true);
            Activate();
        }

        /// <summary>Hides the content; it stays in its panel.</summary>
        public new void Hide()
        {
            if (handler.DockPanel != null)
            {
                handler.DockPanel.Place(this, handler.DockState, false);
            }
            else
            {
                base.Hide();
            }
        }

        /// <summary>Selects the document tab, slides out an auto-hide window, or focuses a docked window.</summary>
        public new void Activate()
        {
            if (handler.DockPanel != null && !handler.IsHidden)
            {
                handler.DockPanel.ActivateContent(this);
            }
        }

        /// <summary>What the close button of a tab or caption does.</summary>
        internal void CloseContent()
        {
            if (HideOnClose)
            {
                Hide();
            }
            else
            {
                Close();
            }
        }

        internal void RaiseActivated()
        {
            OnActivated(EventArgs.Empty);
        }

        internal void RaiseDeactivate()
        {
            OnDeactivate(EventArgs.Empty);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (handler.DockPanel != null)
            {
                handler.DockPanel.RemoveContent(this);
            }
        }
    }
}
