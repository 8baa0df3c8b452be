namespace Alnotor.Warehouse
{
    /// <summary>
    /// Действие операции "вызвать метод коннектора", как его показывает редактор конфигурации
    /// </summary>
    public class InvokeMethodAction
    {
    }
}
