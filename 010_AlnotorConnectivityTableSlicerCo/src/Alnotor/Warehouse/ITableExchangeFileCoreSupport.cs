namespace Alnotor.Warehouse
{
    /// <summary>
    /// Файлы, в которые обмен таблиц записывает таблицу: временный при загрузке, итоговый после EndUpdate
    /// </summary>
    public interface ITableExchangeFileCoreSupport
    {
        string GetTableFileName(DocumentTableInfo tableInfo);

        void EndUpdateFile(DocumentTable table, DocumentTableInfo tableInfo);

        DocumentTable GetObject(DocumentTableInfo tableInfo);

        void SaveObject(DocumentTable table, DocumentTableInfo tableInfo);

        string GetTempTableFileName(DocumentTableInfo tableInfo);

        string GetResultTableFileName(DocumentTableInfo tableInfo);
    }
}
