/*
 * Tree node whose display text raises PropertyChanged on every set, so a bound view can refresh.
 */
using System.ComponentModel;

namespace Alnotor.ZalvaVik.ServerAdmin.ServerTree
{
	public class MainTreeNode : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			// The event is null without subscribers, so raising is skipped then.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		public string DisplayString
		{
			get { return _displayString; }
			set
			{
				_displayString = value;
				// Raised even when the new value equals the old one.
				OnPropertyChanged("DisplayString");
			}
		}
		private string _displayString = "";
	}
}
