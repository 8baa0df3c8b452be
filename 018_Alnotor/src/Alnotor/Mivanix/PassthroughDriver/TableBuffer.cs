using System.Collections.Generic;
using System.Linq;
using System.Text;
using MultiLang;

namespace Alnotor.Mivanix.PassthroughDriver
{
    /// <summary>
    /// Collects rows of cells keyed by column number. lastRow is the row being filled; when it is
    /// null, the next value starts a new row.
    /// </summary>
    public class TableBuffer
    {
        private List<Dictionary<int, object>> innerList;
        private Dictionary<int, object> lastRow;
        private int nextColumnNumber;

        /// <summary>
        /// Values follow the dictionary's enumeration order, not column number order.
        /// </summary>
        public List<string> LastRow
        {
            get
            {
                var dictionary = lastRow;
                return dictionary == null
                           ? null
                           : dictionary.Select(obj => obj.Value.ToString()).ToList();
            }
        }

        public int RowCount
        {
            get
            {
                return innerList != null ? innerList.Count : 0;
            }
        }

        public TableBuffer()
        {
            Clear();
        }

        public void AddRow()
        {
            lastRow = new Dictionary<int, object>();
            innerList.Add(lastRow);
        }

        public void SetNextColumn(int colNumber)
        {
            Log.Write(string.Format(Translation.TranslateLine("next column {0}"), colNumber));
            nextColumnNumber = colNumber;
        }

        /// <summary>
        /// Writes to the column last set by SetNextColumn. With no such call since the last RowDone
        /// or Clear, it writes column 0 and overwrites any earlier value there.
        /// </summary>
        public void SetColumnValue(object theValue)
        {
            if (lastRow == null) AddRow();
            lastRow[nextColumnNumber] = theValue;
        }

        public void SetNextColumnValue(int colIndex, object theValue)
        {
            if (lastRow == null) AddRow();
            lastRow[colIndex] = theValue;
        }

        internal void Clear()
        {
            innerList = new List<Dictionary<int, object>>();
            lastRow = null;
            nextColumnNumber = 0;
        }


        /// <summary>
        /// A missing row or column yields null instead of throwing, so null here cannot be told
        /// apart from a stored null.
        /// </summary>
        public object this[int recordIndex, int fieldIndex]
        {
            get
            {
                try
                {
                    return innerList[recordIndex][fieldIndex];
                }
                catch
                {
                    return null;
                }
            }
        }

        internal void TableDone()
        {

            var tableContent = new StringBuilder();
            foreach (var row in innerList)
            {
                foreach (var obj in row)
                {
                    tableContent.AppendFormat("{0}={1};", obj.Key, obj.Value);
                }
                tableContent.AppendLine();
            }
            Log.Write(tableContent.ToString());
            
        }

        /// <summary>
        /// Only closes the row. The row stays in innerList, and the next value opens a new one.
        /// </summary>
        internal void RowDone()
        {
            lastRow = null;
            nextColumnNumber = 0;
        }
    }
}
