/*
 * Base type for command parameters that are bound to a non-null RfidField, plus a collection that
 * can add in bulk and find a parameter by its field.
 */
using System;
using System.Collections.Generic;


namespace Alnotor.RFID
{
	public abstract class RfidCommandParam
	{
		protected RfidCommandParam(RfidField field)
		{
			if (field == null) throw new ArgumentNullException("field");

			this.Field = field;
		}

		// 
		// Properties
		//

		public RfidField Field { get; protected set; }

	}

	public class RfidCommandParamCollection<T> : System.Collections.ObjectModel.Collection<T>
		where T : RfidCommandParam
	{

		public void AddRange(IEnumerable<T> items)
		{
			foreach (T each in items)
				this.Add(each);
		}

		/// <summary>
		/// Linear scan that compares fields with ==. It returns the first match or null, so any
		/// later parameter for the same field cannot be reached here.
		/// </summary>
		public T this[RfidField field]
		{
			get
			{
				foreach (T each in this)
				{
					if (each.Field == field)
						return each;
				}

				return null;
			}
		}

	}
}
