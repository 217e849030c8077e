/*
 * Empty dockable panel for color tools; all its behavior comes from ToolWindow.
 */
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace TalsaRa
{
    /// <summary>
    /// Панель цветовых инструментов
    /// </summary>
    internal class PaintToolWindow : ToolWindow
    {
        public PaintToolWindow()
            : base()
        {

        }
    }
}
