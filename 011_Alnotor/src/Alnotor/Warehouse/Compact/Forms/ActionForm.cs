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

        /// <summary>
        /// Кнопка-картинка устройства (вспышка камеры) в правом верхнем углу экрана
        /// </summary>
        public void AddControlPic(Control pic)
        {
            pic.Location = new System.Drawing.Point(ClientSize.Width - pic.Width - 2, 2);
            pic.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            Controls.Add(pic);
            pic.BringToFront();
        }

        public void RemoveControlPic(Control pic)
        {
            Controls.Remove(pic);
        }
    }
}
