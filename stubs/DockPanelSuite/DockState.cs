// Stand-in for DockPanelSuite (WeifenLuo.WinFormsUI.Docking): the places a DockContent can take in a
// DockPanel (DockState) and the set of places it allows (DockAreas).
using System;

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>Where a content is shown: not placed yet, as a document tab, docked at a side, or auto-hidden at a side.</summary>
    public enum DockState
    {
        Unknown,
        Document,
        DockTop,
        DockLeft,
        DockBottom,
        DockRight,
        DockTopAutoHide,
        DockLeftAutoHide,
        DockBottomAutoHide,
        DockRightAutoHide
    }

    /// <summary>The places a content may be shown in; the first allowed one is taken when no place is given.</summary>
    [Flags]
    public enum DockAreas
    {
        Document = 1,
        DockLeft = 2,
        DockRight = 4,
        DockTop = 8,
        DockBottom = 16
    }
}
