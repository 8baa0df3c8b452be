using System;
using System.Collections.Generic;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Устройство (терминал), известное базе.
    /// </summary>
    public class DeviceInfo
    {
        public DeviceInfo()
        {
            Fields = new DeviceFieldCollection();
        }

        public string DeviceId { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Склад, на котором работает устройство
        /// </summary>
        public string WarehouseId { get; set; }

        /// <summary>
        /// Устройство имеет проверенную действующую лицензию для базы.
        /// </summary>
        public bool Licensed { get; set; }

        /// <summary>
        /// Пользователь, последним работавший на устройстве
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Пин-код устройства в сервисе обмена через Интернет
        /// </summary>
        public string Pincode { get; set; }

        /// <summary>
        /// Время последних сведений от устройства
        /// </summary>
        public DateTime LastInfoTime { get; set; }

        /// <summary>
        /// Документ, с которым работает устройство
        /// </summary>
        public Document Document { get; set; }

        public DeviceFieldCollection Fields { get; set; }

        public object GetField(string name)
        {
            DeviceField f = Fields.Find(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            return f == null ? null : f.Value;
        }

        public void SetField(string name, string value)
        {
            DeviceField f = Fields.Find(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (f == null)
                Fields.Add(new DeviceField { Name = name, Value = value });
            else
                f.Value = value;
        }
    }

    public class DeviceField
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Поля устройства; по имени - значение поля
    /// </summary>
    public class DeviceFieldCollection : List<DeviceField>
    {
        public string this[string name]
        {
            get
            {
                DeviceField f = Find(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                return f == null ? null : f.Value;
            }
            set
            {
                DeviceField f = Find(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                if (f == null)
                    Add(new DeviceField { Name = name, Value = value });
                else
                    f.Value = value;
            }
        }
    }

    public class DeviceInfoCollection : List<DeviceInfo>
    {
        public DeviceInfo FindByDeviceId(string deviceId)
        {
            return Find(d => string.Equals(d.DeviceId, deviceId, StringComparison.OrdinalIgnoreCase));
        }
    }
}
