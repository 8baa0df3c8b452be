using System.Windows.Controls;

namespace Alnotor.Infrastructure.Forms.Controls
{
    /// <summary>
    /// Info bar about updates and the subscription; its DataContext is an UpdatesInfoBarViewModel.
    /// </summary>
    public partial class UpdatesInfoBarView : UserControl
    {
        public UpdatesInfoBarView()
        {
            InitializeComponent();
        }
    }
}
