/*
 * Carries a warehouse document, one item or a collection of items, and a table row or rows to
 * event handlers, plus a settable Handled flag.
 */
using System;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik
{
	public class ExchangeDocumentEventArgs : EventArgs
	{
		public Document Doc { get; set; }

		public DocumentItem DocItem { get; set; }

		public DocumentItemCollection DocItemCollection { get; set; }

		public Row DocTableRow { get; set; }

		public RowCollection DocTableRowCollection { get; set; }

		public bool Handled { get; set; }
	}
}
