using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace TalsaRa
{
    /// <summary>
    /// Панель для просмотра эскизов страниц
    /// </summary>
    internal class ThumbnailToolWindow : ToolWindow
    {

        public ThumbnailToolWindow()
            : base()
        {

        }
    }
}
