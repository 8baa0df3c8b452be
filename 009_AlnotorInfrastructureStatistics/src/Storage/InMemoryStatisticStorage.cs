/*
 * Keeps statistic tables in process memory behind the IDBConnection interface. GetTable creates a
 * table on first request under a lock; Add copies the caller's fields into a new DictionaryData,
 * stores it in the table's dictionary keyed by IDField, then writes the id the table reports back
 * to the caller's record; GetByField looks a row up by that key. Open and Close only toggle
 * IsOpened, and there is no backing stream.
 */
using Alnotor.Infrastructure.Statistics.Storage.DB;
using System.Collections.Generic;
using System.IO;

namespace Alnotor.Infrastructure.Statistics.Storage
{
    public class InMemoryStatisticStorage : IDBConnection
    {
        public Dictionary<string, InMemoryTable> Data { get; private set; }

        public bool IsOpened { get; private set; }

        public InMemoryStatisticStorage()
        {
            Data = new Dictionary<string, InMemoryTable>();
        }

        public bool Open(bool immediately)
        {
            IsOpened = true;
            return true;
        }

        public StatisticTable GetTable(string table)
        {
            if (string.IsNullOrEmpty(table)) { return null; }
            InMemoryTable t;
            // The lock makes two concurrent requests for the same name receive the same table.
            lock (Data)
            {
                if (Data.ContainsKey(table))
                {
                    t = Data[table];
                }
                else
                {
                    t = new InMemoryTable(this, table);
                    Data.Add(table, t);
                }
            }

            return t;
        }

        public Stream GetStream()
        {
            return null;
        }

        public void Add(StatisticTable table, IData data, bool? exist)
        {
            InMemoryTable tabl = table as InMemoryTable;
            if (tabl == null || data == null) { return; }
            // The copy shares the caller's IDField object, so an id numbered in AddData also
            // changes on the caller's record; the field values themselves are not cloned.
            DictionaryData dt = new DictionaryData(table.Table);
            dt.Id = data.Id;
            dt.Replace = data.Replace;
            foreach (var dd in data.Fields)
            {
                dt.Add(dd.Key, dd.Value);
            }

            // AddData returns null when the row already exists and Replace is false, and that null
            // then replaces the caller's Id.
            data.Id = tabl.AddData(dt, exist);
        }

        public IEnumerable<IData> GetByField(StatisticTable table, string field, object value)
        {
            InMemoryTable tabl = table as InMemoryTable;
            if (tabl == null) { return null; }
            return tabl.GetData(field, value);
        }

        public void Close()
        {
            IsOpened = false;
        }

        public void Init()
        {
            
        }

        public class InMemoryTable : StatisticTable
        {
            private int incrementCount;
            public InMemoryTable(IDBConnection connection, string strTableName) : base(connection, strTableName)
            {
                Rows = new Dictionary<IDField, IData>();
                incrementCount = 1;
            }

            private Dictionary<IDField, IData> Rows { get; set; }

            /// <summary>
            /// exist tells whether the row is known to be present: true updates only when Replace
            /// is set, false adds and throws ArgumentException if the key is already there, and
            /// null checks the dictionary first.
            /// </summary>
            public IDField AddData(IData last, bool? exist)
            {
                IDField id = last.Id;
                if (id == null || id.Value == null) { return id; }
                // An int id of 0 means take the next number, starting at 1, so successive such
                // records get 1, 2, 3.
                if(id.Value is int && (int)id.Value == 0)
                {
                    lock (Rows) { id.Value = incrementCount++; }
                }
                lock (Rows)
                {
                    if (exist != null)
                    {
                        if (exist == true)
                        {
                            if (last.Replace) Rows[last.Id] = last;
                            return id;
                        }
                        else
                        {
                            Rows.Add(last.Id, last);
                            return id;
                        }
                    }
                    else
                    {
                        if (Rows.ContainsKey(last.Id))
                        {
                            if (last.Replace)
                            {
                                Rows[last.Id] = last;
                                return id;
                            }
                        }
                        else
                        {
                            Rows.Add(last.Id, last);
                            return id;
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Only the row whose Id equals (field, value) is found, so at most one row comes back;
            /// as an iterator, the lock is taken when enumeration starts, not when this method is
            /// called.
            /// </summary>
            public IEnumerable<IData> GetData(string field, object value)
            {
                if (string.IsNullOrEmpty(field)) { yield break; }
                lock (Rows)
                {
                    var dtfl = new IDField(field, value);
                    if (Rows.ContainsKey(dtfl))
                    {
                        yield return Rows[dtfl];
                    }
                }
            }

        }
    }
}
