using System;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Мобильное устройство не подключено: его код не получить
    /// </summary>
    public class MissingDeviceIdException : Exception
    {
        public MissingDeviceIdException()
            : base("No mobile device is connected.")
        {
        }
    }
}
