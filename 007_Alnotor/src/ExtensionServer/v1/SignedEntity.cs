using System;
using System.Text;

namespace Alnotor.ExtensionServer.v1
{
	/// <summary>
	/// Данные для подписи
	/// </summary>
	public class SignedEntity
	{
		/// <summary>
		/// Отпечаток сертфикта для подписи
		/// </summary>
		public string CertificateThumb { get; set; }

		/// <summary>
		/// Данные для подписи (в кодировке BASE64)
		/// </summary>
		public string DataInBase64 { get; set; }

		/// <summary>
		/// Метод сохраняет строку в качестве данных для подписи (внутренне кодируя данные в Base64).
		/// </summary>
		/// <param name="data">Данные в виде строки, которые необходимо сохранить</param>
		public void SetDataBase64FromString(string data)
		{
			DataInBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(data));
		}

		/// <summary>
		/// Метод возвращает данные в полученные из Base64 в качестве строки.
		/// </summary>
		/// <returns>Данные в виде строки, полученные из Base64</returns>
		public string GetDataStringFromBase64()
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(DataInBase64));
		}

		public string Name { get; set; }

		public string Description { get; set; }
	}
}
