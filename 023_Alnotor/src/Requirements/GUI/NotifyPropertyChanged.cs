/*
 * Base class that raises PropertyChanged with this object as sender, from either a property name
 * or a lambda such as () => Name.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Alnotor.Requirements.GUI
{
	public class NotifyPropertyChanged : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		#region Helpers

		protected void OnPropertyChanged<T>(Expression<Func<T>> property)
		{
			// The lambda body must be a plain member access; anything else makes this cast throw
			// InvalidCastException.
			var name = ((MemberExpression)property.Body).Member.Name;
			OnPropertyChanged(name);
		}

		protected void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
				PropertyChanged(sender, e);
		}
		#endregion
	}
}
