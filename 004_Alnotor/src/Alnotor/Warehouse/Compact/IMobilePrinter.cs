namespace Alnotor.Warehouse.Compact {
    /// <summary>
    /// Устройство, которое может быть мобильным принтером.
    /// </summary>
    public interface IMobilePrinter {
        bool IsMobilePrinter();
        string GetMobilePrinterModel();
    }

    /// <summary>
    /// Отметка внешнего устройства, подключаемого к ТСД.
    /// </summary>
    public interface IMobileDevice {
    }
}
