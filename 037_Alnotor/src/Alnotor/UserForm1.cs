/*
 * Base class for the wizard pages. It is a UserControl with zero padding and no focus visual
 * style, plus Loaded and Unloaded hooks that subclasses can override. It adds a Title dependency
 * property shared with Window.Title, a CanGo that defaults to false, a default translated help
 * link and a PropertyChanged helper.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace Alnotor
{
    public class UserForm1 : UserControl, INotifyPropertyChanged
    {

        public UserForm1()
        {
            this.Padding = new Thickness(0);
            this.FocusVisualStyle = null;
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.Unloaded += new RoutedEventHandler(OnUnloaded);
            this.FocusVisualStyle = null;
        }
        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {

        }
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// AddOwner reuses Window.TitleProperty with a default of "title" for this type, so a
        /// page's Title can be set and bound the same way a window's can.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = Window.TitleProperty.AddOwner(typeof(UserForm1), new PropertyMetadata("title"));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public virtual bool CanGo
        {
            get { return false; }
        }


        /// <summary>
        /// Pages override this; the overrides shown all return this base value.
        /// </summary>
        public virtual string HelpLink
        {
            get { return MultiLang.TR.Translate("AU4aJQ-113", "https://www.vendor.example/support/52217"); }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The default empty name tells WPF bindings that every property has changed.
        /// </summary>
        protected void OnPropertyChanged(string name = "")
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
