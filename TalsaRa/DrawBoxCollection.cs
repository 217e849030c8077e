using System.Collections.Generic;
using System.Windows.Forms;
using DrawLib;

namespace TalsaRa
{
    /// <summary>
    /// Коллекция панелей
    /// </summary>
    public sealed class DrawBoxCollection : List<DrawPicBox>
    {
        /// <summary>
        /// Форма, содержащая коллекцию панелей
        /// </summary>
        private Control Parent 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Конструктор класса DrawBoxCollection
        /// </summary>
        /// <param name="control">Форма, содержащая коллекцию панелей</param>
        internal DrawBoxCollection(Control control)
        {
            Parent = control;
        }
    }
}
