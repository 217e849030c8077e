using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace TalsaRa
{
    /// <summary>
    /// Класс представляет панель (окно), дочернее в главном окне приложения
    /// </summary>
    internal abstract class ToolWindow : DockContent
    {
        public ToolWindow()
            : base()
        {
            Init();
        }

        private void Init()
        {
            DockAreas = DockAreas.DockBottom | DockAreas.DockLeft |
                        DockAreas.DockRight | DockAreas.DockTop;
            HideOnClose = true;
        }
    }
}
