using System;
using System.Text;

namespace Alnotor.Licensing
{
    /// <summary>
    /// Код устройства в лицензиях сравнивается без разделителей и регистра.
    /// </summary>
    public static class DeviceIdHelper
    {
        /// <summary>
        /// Оставляет только буквы и цифры кода, в верхнем регистре ("ab-12 cd" -> "AB12CD"). null даёт "".
        /// </summary>
        public static string CleanAndNormalizeDeviceId(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
                return "";
            StringBuilder sb = new StringBuilder(deviceId.Length);
            foreach (char c in deviceId)
            {
                if (char.IsLetterOrDigit(c))
                    sb.Append(char.ToUpperInvariant(c));
            }
            return sb.ToString();
        }
    }
}
