using System.Windows.Forms;
using Alnotor.CompactForms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Экран действия: элементы идут сверху вниз во всю ширину экрана
    /// </summary>
    public class ActionForm : FormControl
    {
        /// <summary>
        /// Расставляет элементы по текущему размеру экрана
        /// </summary>
        public void LocateControls()
        {
            int top = 2;
            foreach (Control control in Controls)
            {
                if (!control.Visible || control.Dock != DockStyle.None)
                    continue;
                control.SetBounds(2, top, ClientSize.Width - 4, control.Height);
                top += control.Height + 2;
            }
        }
    }
}
