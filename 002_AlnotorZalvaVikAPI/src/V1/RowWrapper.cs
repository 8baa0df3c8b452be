/*
 * Wraps a Row and exposes only its Uid and field dictionary; with a null row both read as null and
 * Uid writes are dropped, and GetRow returns the wrapped instance itself.
 */
using Alnotor.Collections;
using Alnotor.Warehouse;
using System.Collections.Generic;

namespace Alnotor.ZalvaVik.API.V1
{
    public class RowWrapper
    {
        private Row _row;
        public RowWrapper(Row row)
        {
            _row = row;
        }
        public RowWrapper()
        {
            _row = new Row();
        }
        public string Uid { get { return _row != null ? _row.Uid : null; } set { if (_row != null) _row.Uid = value; } }
        public IDictionary<string, object> FieldsEngDictionary { get { return _row != null ? _row.FieldsEngDictionary : null; } }
        internal Row GetRow()
        {
            return _row;
        }
    }
}
