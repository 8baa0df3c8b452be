/*
 * Code-behind for a Button subclass whose content and look are set by its XAML.
 */
using System.Windows;
using System.Windows.Controls;


namespace Alnotor.Windows.Controls
{
    public partial class CloseButton : Button
    {

        public CloseButton()
        {
            InitializeComponent();
        }
       

    }


}
