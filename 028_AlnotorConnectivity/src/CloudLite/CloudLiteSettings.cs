using System;
using System.Collections.Generic;

namespace Alnotor.Connectivity.CloudLite
{
  /// <summary>
  /// Настройки асинхронного сервиса для использования в клауд-лайт
  /// </summary>
  public class CloudLiteSettings : CloudService.CloudServiceParameters
  {
    /// <summary>
    /// Время создания обновления
    /// </summary>
    public DateTime CreateDate { get; set; } = DateTime.MinValue;

    public string EnvironmentVersion { get; set; }

    /// <summary>
    /// GUID-идентификатор хранимой среды (БД приложения). Этим ID отмечаются все отданные данные, чтобы по нему можно было определить,
    /// что данные пришли из нужной БД. Формат "8-4-4-4-12 hex" (00000000-0000-0000-0000-000000000000)
    /// </summary>
    public string DataBaseID { get; set; }

    /// <summary>
    /// Версия данных авторизации (таблицы операторов и прав доступа). Соответствует наибольшему id операции в ней.
    /// </summary>
    public string AuthorizationVersion { get; set; }

    /// <summary>
    /// Версия данных справочников товаров (Products, PackTypes, Characteristics, Classifier). Соответствует наибольшему id операции в них.
    /// Обычно идентична между собой, но в теории может сильно рознится. Выбор одного поля обоснован тем, что применить данные независимо в них нельзя.
    /// </summary>
    public string ProductsVersion { get; set; }

    /// <summary>
    /// Версия обновления справочников товаров. При равенстве обновлять не нужно, изменений с прошлого раза не было.
    /// </summary>
    public string ProductsUpdateVersion { get; set; }

    /// <summary>
    /// Версия данных шаблонов этикеток (AuxData).
    /// </summary>
    public string LabelsVersion { get; set; }

    /// <summary>
    /// Версия данных кассовой книги.
    /// </summary>
    public string CashRegisterBookVersion { get; set; }
    
    /// <summary>
    /// Версия данных об используемых палетах.
    /// </summary>
    public string PalletsBookVersion { get; set; }

    /// <summary>
    /// Версия данных о ячейках.
    /// </summary>
    public string CellsBookVersion { get; set; }

    /// <summary>
    /// Статистика выдачи обновлений на устройства
    /// </summary>
    public Dictionary<string, DeviceTablesSizes> DeviceTableSizes { get; set; } = new Dictionary<string, DeviceTablesSizes>();

    /// <summary>
    /// Версии обновлений на устройствах: ID устройства -> (таблица -> версия).
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> DeviceTableVersions { get; set; } = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>
    /// Паблик-ключи устройств: ID устройства -> публичный ключ.
    /// </summary>
    public Dictionary<string, string> DevicePublicKeys { get; } = new Dictionary<string, string>();

    public List<SendInfo> ToSend { get; set; } = new List<SendInfo>();
  }
}
