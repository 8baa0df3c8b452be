/*
 * A split button. The main button runs its current Command. The arrow button, or the main button
 * when no Command is set, opens a drop-down of the items declared as content. Each time it opens,
 * the items move into a fresh ContextMenu below the control, and Click is hooked on every MenuItem
 * that has a Command, so picking one makes that command the main button's command. Closing the
 * menu unhooks those handlers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Alnotor.Windows.Controls
{
    /// <summary>
    /// Interaction logic for PopupToolboxButton.xaml
    /// </summary>
    [System.Windows.Markup.ContentProperty("Items")]
    public partial class PopupToolboxButton : UserControl
    {
        public PopupToolboxButton()
        {
            InitializeComponent();

            // Hooks the menu declared in XAML; OpenContextMenu later replaces that menu and hooks
            // each new one.
            this.ContextMenu.Closed += ContextMenu_Closed;
        }
        void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Only MenuItems with a Command were hooked when the menu opened, so only those are
            // unhooked here, which keeps each open and close balanced.
            var itemList = (ContextMenu.Items as System.Collections.IEnumerable);
            foreach (var c in itemList)
            {
                var c2 = (c as MenuItem);
                if (c2 != null && c2.Command != null)
                {
                    c2.Click -= menuItem_Click;
                }
            }
        }
        /// <summary>
        /// The chosen item's command becomes the main button's default action.
        /// </summary>
        void menuItem_Click(object sender, RoutedEventArgs e)
        {
            this.mainButton.Command = (sender as MenuItem).Command;
        }

        /// <summary>
        /// The ContentProperty attribute points here, so child elements written in XAML end up in
        /// the context menu.
        /// </summary>
        public new ItemCollection Items
        {
            get { return this.ContextMenu.Items; }
        }


        public new System.Windows.Input.ICommand Command
        {
            get { return this.mainButton.Command; }
            set { this.mainButton.Command = value; }
        }

        public new object Header
        {
            get { return this.mainButton.Content; }
            set { this.mainButton.Content = value; }
        }
        public void OpenContextMenu()
        {
            // The items are copied to a list first because a collection cannot change while it is
            // being enumerated. Each item is removed from the old menu before it is added to the
            // new one, because an element can have only one logical parent.
            var newContext = new ContextMenu();
            var l = new List<object>();

            foreach (var c in ContextMenu.Items)
            {
                l.Add(c);
            }


            foreach (var i in l)
            {
                ContextMenu.Items.Remove(i);
                newContext.Items.Add(i);
            }


            this.ContextMenu = newContext;
            this.ContextMenu.Closed += ContextMenu_Closed;
            // The menu is closed and its target cleared before the items are hooked, then it is
            // placed below this control and opened.
            this.ContextMenu.IsOpen = false;
            this.ContextMenu.PlacementTarget = null;


            var itemList = (ContextMenu.Items as System.Collections.IEnumerable);
            foreach (var c in itemList)
            {
                var c2 = (c as MenuItem);
                if (c2 != null && c2.Command != null)
                {
                    c2.Click += menuItem_Click;
                }
            }


            this.ContextMenu.PlacementTarget = this;
            this.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            this.ContextMenu.IsOpen = true;




        }
        /// <summary>
        /// Marking the click handled stops it from bubbling up to ancestors.
        /// </summary>
        void arrowButton_Click(object sender, RoutedEventArgs e)
        {
            OpenContextMenu();
            e.Handled = true;
        }
        /// <summary>
        /// When a Command is set, the main button only runs it; when none is set, it behaves like
        /// the arrow.
        /// </summary>
        void mainButton_Click(object sender, RoutedEventArgs e)
        {
            if (Command == null)
            {
                OpenContextMenu();
            }
        }
        /// <summary>
        /// Subscribes to the main button only, so clicks on the arrow button are not reported here.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { this.mainButton.Click += value; }
            remove { this.mainButton.Click -= value; }
        }
    }
}
