/*
 * A PropertyGrid subclass whose OnPaint and WndProc overrides only forward to the base class, so
 * drawing and message handling are the same as in a plain grid.
 */
using MultiLang;
using System.Reflection;
using System.Windows.Forms;

namespace PrinterSetup.InstallWizard
{
    public class MyGrid : PropertyGrid
    {
        void SetFontNoBold()
        {
            if (!this.DesignMode)
            {
                Control grid = this.Controls[2];
                FieldInfo fld = grid.GetType().GetField("fontBold", BindingFlags.NonPublic | BindingFlags.Instance);
                if (fld != null)
                {
                    fld.SetValue(grid, this.Font);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }
    }
}
