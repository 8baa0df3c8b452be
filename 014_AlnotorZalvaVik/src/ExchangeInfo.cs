using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Alnotor.ZalvaVik
{
	/// <summary>
	/// Класс для хранения даты изменения файлов конвертации. Конвертация только когда дата изменилась.
	/// </summary>
	public class ExchangeInfo
	{
		private const string ConvertInfoFilename = "ExchangeInfo";

		private string filename;

		private XDocument doc;

		/// <summary>
		/// XML Документ ExchangeInfo.xml
		/// </summary>
		private XDocument Document
		{
			get
			{
				if (doc == null)
				{
					if (File.Exists(filename))
					{
						doc = XDocument.Load(filename);
					}
					else
					{
						doc = new XDocument();
						doc.Add(new XElement("Exchange"));
					}
				}

				return doc;
			}
		}

		/// <summary>
		/// Конструктор с именем файла
		/// </summary>
		/// <param name="filename">Имя файла для хранения информации конвертации</param>
		public ExchangeInfo(string filename)
		{
			if (string.IsNullOrEmpty(filename))
				throw new ArgumentNullException(nameof(filename), MultiLang.TR.Translate("AcIeFg-216", "The file name of the status of the exchange can not be empty"));

			this.filename = filename;
		}

		private string GetFileInfoInternal(string section, string attribute)
		{
			string rez = string.Empty;
			XElement xelem = Document.Element("Exchange");
			if (xelem != null && xelem.Nodes().Count() > 0)
			{
				foreach (XElement el in xelem.Elements(ConvertInfoFilename))
				{
					// атрибут Filename
					XAttribute xAttr = el.Attribute("Filename");
					if (xAttr != null && xAttr.Value == section)
					{
						xAttr = el.Attribute(attribute);
						if (xAttr == null)
							break;

						rez = xAttr.Value;
						break;
					}
				}
			}

			return rez;
		}

		/// <summary>
		/// Узнать время последного изменения файла описания конвертации.
		/// </summary>
		/// <param name="section">Имя файла описания конвертации, например "EXCEL_в_TXT.xml"</param>
		/// <returns>Дата изменения файла</returns>
		public DateTime GetFileInfoChangeTime(string section)
		{
			string dateTime = GetFileInfoInternal(section, "ChangedTimeTicks");
			if (!string.IsNullOrEmpty(dateTime))
			{
				return new DateTime(Int64.Parse(dateTime));
			}

			return DateTime.MaxValue;
		}

		/// <summary>
		/// Узнать версию сконвертированного файла
		/// </summary>
		/// <param name="section">Имя файла описания конвертации, например "EXCEL_в_TXT.xml"</param>
		/// <returns>Версия</returns>
		public string GetFileInfoVersion(string section)
		{
			return GetFileInfoInternal(section, "Version");
		}

		/// <summary>
		/// Установить последнюю дату изменения и версию
		/// </summary>
		/// <param name="section">Имя файла описания конвертации, например "EXCEL_в_TXT.xml"</param>
		/// <param name="fileChangeTime">Новая дата</param>
		/// <param name="version">Новая врезия</param>
		public void SetFileInfo(string section, DateTime fileChangeTime, string version)
		{
			try
			{
				XElement xelem = null;

				XElement xrootel = Document.Element("Exchange");
				if (xrootel != null && xrootel.Nodes().Count() > 0)
				{
					foreach (XElement el in xrootel.Elements(ConvertInfoFilename))
					{
						// атрибут Filename
						XAttribute xAttr = el.Attribute("Filename");
						if (xAttr != null && xAttr.Value == section)
						{
							xelem = el;
							xelem.RemoveAttributes();
							break;
						}
					}
				}

				if (xelem == null)
				{
					xelem = new XElement(ConvertInfoFilename);
					xrootel.Add(xelem);
				}

				if (xelem != null)
				{
					xelem.Add(new XAttribute("Filename", section));
					xelem.Add(new XAttribute("ChangedTime", fileChangeTime.ToString("dd/MM/yyyy HH:mm:ss.fff")));
					xelem.Add(new XAttribute("ChangedTimeTicks", fileChangeTime.Ticks));
					xelem.Add(new XAttribute("Version", version));

					Document.Save(filename);
				}
			}
			catch (Exception ex)
			{
				throw new Exception(MultiLang.TR.Translate("AcIeGg-217", "Error when adding information to the conversion description file."), ex);
			}
		}

		/// <summary>
		/// Проверка необходимости конвертации
		/// </summary>
		/// <param name="filename">Полное имя файла конвертации</param>
		/// <param name="version">Версия файла</param>
		/// <returns>нужно конвертировать или нет</returns>
		public static bool IsNeedConvertXml(string filename, string version)
		{
			bool rez = true;

			if (string.IsNullOrEmpty(filename))
				return false;

			if (!File.Exists(filename))
				return false; // но это не ошибка, просто нет файла

			// строим имя файла состояния обмена
			string exchangeInfoFilename = Path.Combine(Path.GetDirectoryName(filename), @"ExchangeInfo.xml");
			if (File.Exists(exchangeInfoFilename))
			{
				// Есть файл состояния обмена - сравниваем дату изменения и версию
				DateTime fileChangeTime = File.GetLastWriteTimeUtc(filename);

				// читаем из нашего Файла описания состояние конвертации
				string section = Path.GetFileName(filename);
				ExchangeInfo info = new ExchangeInfo(exchangeInfoFilename);
				DateTime convertChangeTime = info.GetFileInfoChangeTime(section);
				string convertVersion = info.GetFileInfoVersion(section);
				if (convertChangeTime == fileChangeTime && convertVersion == version)
				{
					rez = false; // уже конвертировали ранее и версия та же
				}
			}

			return rez;
		}

		/// <summary>
		/// Установить даные в Файл описания конвертации
		/// </summary>
		/// <param name="filename">Полное имя файла конвертации</param>
		/// <param name="version">версия файла</param>
		public static void SetConvertInfoXml(string filename, string version)
		{
			if (string.IsNullOrEmpty(filename))
				return;
			if (!File.Exists(filename))
				return;

			ExchangeInfo info = new ExchangeInfo(Path.Combine(Path.GetDirectoryName(filename), @"ExchangeInfo.xml"));
			DateTime fileChangeTime = File.GetLastWriteTimeUtc(filename);
			info.SetFileInfo(Path.GetFileName(filename), fileChangeTime, version);
		}
	}
}
