/*
 * A split button: the main button runs its Command, and the arrow opens a drop-down menu holding
 * the Items declared as the control's content. Picking a menu item that has a command makes that
 * command the main button's, so the last chosen action becomes the default. Each opening moves the
 * items into a fresh ContextMenu and hooks their Click handlers, and closing unhooks them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace Alnotor.Windows.Controls
{
	[ContentProperty("Items")]
	public partial class PopupToolboxButton : UserControl
	{
		public PopupToolboxButton()
		{
			InitializeComponent();
			ContextMenu.Closed += ContextMenu_Closed;
		}

		private void ContextMenu_Closed(object sender, RoutedEventArgs e)
		{
			foreach (var o in ContextMenu.Items)
			{
				MenuItem i = o as MenuItem;
				if (i != null && i.Command != null)
				{
					// Unhooking on close keeps the next open, which hooks again, from subscribing
					// twice.
					i.Click -= menuItem_Click;
				}
			}
		}

		private void menuItem_Click(object sender, RoutedEventArgs e)
		{
			mainButton.Command = (sender as MenuItem).Command;
		}

		public ItemCollection Items
		{
			get { return ContextMenu.Items; }
		}

		public ICommand Command
		{
			get { return mainButton.Command; }
			set { mainButton.Command = value; }
		}

		public object Header
		{
			get { return mainButton.Content; }
			set { mainButton.Content = value; }
		}

		/// <summary>
		/// Items are removed from the old menu before being added to the new one, since an element
		/// can have only one logical parent. PlacementTarget is cleared and then set to this so the
		/// menu opens below the control.
		/// </summary>
		public void OpenContextMenu()
		{
			ContextMenu cm = new ContextMenu();
			List<object> toRemove = new List<object>();
			foreach (object o in ContextMenu.Items)
			{
				toRemove.Add(o);
			}
			foreach (object o in toRemove)
			{
				ContextMenu.Items.Remove(o);
				cm.Items.Add(o);
			}
			ContextMenu = cm;
			cm.Closed += ContextMenu_Closed;

			ContextMenu.IsOpen = false;
			ContextMenu.PlacementTarget = null;
			foreach (var o in ContextMenu.Items)
			{
				MenuItem i = o as MenuItem;
				if (i != null && i.Command != null)
				{
					i.Click += menuItem_Click;
				}
			}

			ContextMenu.PlacementTarget = this;
			ContextMenu.Placement = PlacementMode.Bottom;
			ContextMenu.IsOpen = true;
		}

		private void arrowButton_Click(object sender, RoutedEventArgs e)
		{
			OpenContextMenu();
			e.Handled = true;
		}

		/// <summary>
		/// With no command set, the main button acts like the arrow.
		/// </summary>
		private void mainButton_Click(object sender, RoutedEventArgs e)
		{
			if (Command == null)
				OpenContextMenu();
		}

		public event RoutedEventHandler Click
		{
            add => mainButton.Click += value;
            remove => mainButton.Click -= value;
        }
	}
}
