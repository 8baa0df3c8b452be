using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Alnotor.Infrastructure.Statistics.Storage.DB
{
    /// <summary>
    /// Хранилище статистики поверх подключения к БД
    /// </summary>
    public class DBStatisticStorage : IStatisticStorage, IDisposable
    {
        /// <summary>
        /// Таблица локальных переменных хранилища
        /// </summary>
        private const string LOCAL_VARS_TABLE = "LocalVars";

        private readonly IDBConnection _connection;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="connection">Подключение к БД</param>
        public DBStatisticStorage(IDBConnection connection)
        {
            _connection = connection;
            _connection.Init();
        }

        public bool Open(bool immediately)
        {
            return _connection.Open(immediately);
        }

        public void Close()
        {
            _connection.Close();
        }

        public Stream GetStreamToSend()
        {
            return _connection.GetStream();
        }

        public void Store(IEnumerable<IData> enumerable)
        {
            if (enumerable == null)
            {
                return;
            }
            foreach (IData data in enumerable)
            {
                if (data == null)
                {
                    continue;
                }
                StatisticTable table = _connection.GetTable(data.Table);
                if (table == null)
                {
                    continue;
                }
                IData toStore = data;
                bool exist = false;
                if (data.Id != null)
                {
                    IData last = _connection.GetByField(table, data.Id.FieldName, data.Id.Value)?.FirstOrDefault();
                    exist = last != null;
                    // агрегируемые данные сливаются с уже сохранёнными и заменяют их
                    if (exist && data is IAggregateData)
                    {
                        toStore = ((IAggregateData)data).Aggregate(last);
                        toStore.Replace = true;
                    }
                }
                _connection.Add(table, toStore, exist);
            }
        }

        public void StoreLocalVar(string fieldName, string obj, bool replace)
        {
            DictionaryData data = new DictionaryData(LOCAL_VARS_TABLE, replace);
            data.Id = new IDField("Name", fieldName);
            data.Add("Value", obj);
            Store(new IData[] { data });
        }

        public string GetLoacalVar(string fieldName)
        {
            StatisticTable table = _connection.GetTable(LOCAL_VARS_TABLE);
            IData data = _connection.GetByField(table, "Name", fieldName)?.FirstOrDefault();
            if (data == null || data.Fields == null)
            {
                return null;
            }
            return data.Fields.FirstOrDefault(f => f.Key == "Value").Value?.ToString();
        }

        public void Dispose()
        {
            if (_connection is IDisposable)
            {
                ((IDisposable)_connection).Dispose();
            }
        }
    }
}
