using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace TalsaRa
{
    /// <summary>
    /// Класс, представляющий панель для просмотра свойств активного документа.
    /// </summary>
    internal class DocToolWindow : ToolWindow
    {

        public DocToolWindow()
            : base()
        {
        }
    }
}
