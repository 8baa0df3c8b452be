using System;

namespace Alnotor.Warehouse.Design
{
    /// <summary>
    /// Сторона коннектора для редактора конфигурации: текст и тип результата действия
    /// "вызвать метод коннектора". Сервер её не вызывает.
    /// </summary>
    public interface IConnectivityDesign
    {
        string GetDisplayTextForAction(InvokeMethodAction action);

        Type GetResultType(InvokeMethodAction action);
    }
}
