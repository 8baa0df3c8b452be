using System;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Направление обмена данными
    /// </summary>
    public enum ExchangeDirection
    {
        From,
        To,
        Both
    }

    /// <summary>
    /// Провайдер данных обмена (файл, порт...)
    /// </summary>
    public interface IDataProvider : IDisposable
    {
        bool InitExchange(string initializationString, ExchangeDirection direction, int firstRow = 0, FirstLastColumn firstLastColumn = null);
        bool ResetExchange();
        void CloseExchange();
        object RetrieveData(params object[] parameters);
        bool SendData(object data, params object[] parameters);
        int LastDataPosition { get; }
        FirstLastColumn GetFirstAndLastColumn();
        ExchangeDirection Direction { get; }
        string Id { get; }
        bool IsInited { get; }
    }
}
