using System.Collections.Generic;
using Alnotor.Warehouse;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Преобразователи строк подключения устройств, зарегистрированные коннекторами базы
    /// </summary>
    public static class ConnectionBarcode
    {
        static readonly Dictionary<string, Dictionary<string, IConnectionBarcodeConverter>> _converters =
            new Dictionary<string, Dictionary<string, IConnectionBarcodeConverter>>();

        public static void AddConverter(string appInstanceId, string converterId, IConnectionBarcodeConverter converter)
        {
            lock (_converters)
            {
                Dictionary<string, IConnectionBarcodeConverter> list;
                if (!_converters.TryGetValue(appInstanceId, out list))
                    _converters[appInstanceId] = list = new Dictionary<string, IConnectionBarcodeConverter>();
                list[converterId] = converter;
            }
        }

        public static void RemoveConverter(string appInstanceId, string converterId)
        {
            lock (_converters)
            {
                Dictionary<string, IConnectionBarcodeConverter> list;
                if (_converters.TryGetValue(appInstanceId, out list))
                    list.Remove(converterId);
            }
        }

        /// <summary>
        /// Преобразователи базы (пусто, если их нет)
        /// </summary>
        public static List<IConnectionBarcodeConverter> GetConverters(string appInstanceId)
        {
            lock (_converters)
            {
                Dictionary<string, IConnectionBarcodeConverter> list;
                return _converters.TryGetValue(appInstanceId, out list) ? new List<IConnectionBarcodeConverter>(list.Values) : new List<IConnectionBarcodeConverter>();
            }
        }
    }
}
