/*
 * Declares statistic storage: open and close, store records, keep named local variables, and
 * provide a stream of data to send.
 */
using System.Collections.Generic;
using System.IO;

namespace Alnotor.Infrastructure.Statistics.Storage
{
    public interface IStatisticStorage
    {
        Stream GetStreamToSend();

        void Store(IEnumerable<IData> enumerable);
        void StoreLocalVar(string fieldName, string obj, bool replace);
        string GetLoacalVar(string fieldName);

        bool Open(bool immediately);
        void Close();
    }
}
