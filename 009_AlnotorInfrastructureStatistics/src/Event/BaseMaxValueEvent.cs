/*
 * Tracks a current integer value and the largest value seen for one named group. Repeated reports
 * are merged and written as a single max-counter record for the given table. Because Important is
 * false, EventProcessorFactory routes it to the default processor, not the immediate one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alnotor.Infrastructure.Statistics.Event
{
    public class BaseMaxValueEvent : IAggregateEvent
	{
		private String _tableName;
		/// <summary>
		/// Текущее значение
		/// </summary>
		public Int32 Count { get; set; }
		/// <summary>
		/// Максимальное значение
		/// </summary>
		public Int32 MaxCount { get; set; }

		public BaseMaxValueEvent(Int32 count, String group, String tableName)
		{
			this.Count = count;
			this.MaxCount = count;
			_tableName = tableName;
			this.Name = group;
		}

		public String Name { get; }

		public bool Important => false;

		/// <summary>
		/// Takes Count from the other event and raises MaxCount only if the other's is larger. With
		/// this at (3, max 5) and other at (7, max 7), the result is (7, max 7). An argument of
		/// another type leaves this unchanged, and this instance is always returned.
		/// </summary>
		public IAggregateEvent Aggregate(IAggregateEvent data)
		{
			BaseMaxValueEvent sEvent = data as BaseMaxValueEvent;
			if (sEvent != null)
			{
				this.Count = sEvent.Count;
				if (sEvent.MaxCount > this.MaxCount)
				{
					this.MaxCount = sEvent.MaxCount;
				}
			}
			return this;
		}

		public IEnumerable<Storage.IData> GetData()
		{
			var data = Storage.DictionaryAggregateData.CreateIntMaxCounter(_tableName, this.Name, this.Count, this.MaxCount);
			yield return data;
		}


		public static void SendEvent(Int32 count, String group, String tableName)
		{
			Statistic.Instance.SendEvent(new BaseMaxValueEvent(count, group, tableName));
		}

	}
}
