/*
 * Code-behind for a list view that takes keyboard focus on creation, scrolls each new selection
 * into view and keeps focus.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Alnotor.Requirements.GUI
{
	public partial class ProblemsControl : UserControl
	{
		public ProblemsControl()
		{
			InitializeComponent();

			lw.Focus();
			Keyboard.Focus(lw);
		}

		private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.lw.ScrollIntoView(lw.SelectedItem);

			lw.Focus();
		}
	}
}
