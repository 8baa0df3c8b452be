using System.Windows.Controls;

namespace Alnotor.Infrastructure.Forms.Controls
{
    /// <summary>
    /// Button of the info bar; its DataContext is a ButtonModel.
    /// </summary>
    public partial class ButtonView : UserControl
    {
        public ButtonView()
        {
            InitializeComponent();
        }
    }
}
