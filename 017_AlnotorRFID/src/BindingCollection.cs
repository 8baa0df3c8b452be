using System;
using System.Collections.ObjectModel;

namespace Alnotor.RFID
{
	/// <summary>
	/// Bindings of one command part, found by their Path.
	/// </summary>
	public class BindingCollection : Collection<Binding>
	{
		/// <summary>Binding of the path (case-insensitive), or null.</summary>
		public Binding this[string path]
		{
			get
			{
				foreach (Binding binding in this)
				{
					if (string.Equals(binding.Path, path, StringComparison.OrdinalIgnoreCase))
						return binding;
				}
				return null;
			}
		}
	}
}
