using System.Collections.Generic;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Коннектор, который участвует в обмене справочников и таблиц с устройством
    /// </summary>
    public interface IConnectorExchanger
    {
        void NeedExchangeBooks(InvokeArgs invokeArgs, InvokeResult invokeResult, DeviceInfo deviceInfo);

        /// <summary>
        /// Нужна ли таблица устройству; файлы для обмена коннектор добавляет в forExchange/forExchangeSQL
        /// </summary>
        bool NeedExchangeTables(DocumentTableInfo tableInfo, DeviceInfo deviceInfo, string strClientVersion,
            ref List<string> forExchange, ref List<string> forExchangeSQL, bool fIsCheck);
    }

    /// <summary>
    /// Коннектор, который переводит штрихкод подключения устройства
    /// </summary>
    public interface IConnectionBarcodeConverter
    {
        string ConvertBarcode(string connectionBarcodeString);

        List<string> AddAdditionalConnectionString(List<string> connectionStrings);
    }
}
