/*
 * Declares a database connection: opening and closing, table lookup, adding a record, querying
 * records by a field value, and a raw stream.
 */
using System.Collections.Generic;
using System.IO;

namespace Alnotor.Infrastructure.Statistics.Storage.DB
{
    public interface IDBConnection
    {
        bool IsOpened { get; }

        void Close();
        bool Open(bool immediately);
        StatisticTable GetTable(string table);
        Stream GetStream();

        void Add(StatisticTable table, IData data, bool? exist);

        IEnumerable<IData> GetByField(StatisticTable table, string field, object value);

        void Init();
    }
}
