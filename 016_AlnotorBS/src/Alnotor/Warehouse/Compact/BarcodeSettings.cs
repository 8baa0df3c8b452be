using System.Collections.Generic;
using Alnotor.Warehouse;

namespace Alnotor.Warehouse.Compact
{
	/// <summary>
	/// Сохранённые настройки кодировок сканера штрихкодов
	/// </summary>
	public class BarcodeSettings
	{
		private List<BarcodeEncoding> encodings = new List<BarcodeEncoding>();

		public List<BarcodeEncoding> Encodings
		{
			get { return encodings; }
			set { encodings = value; }
		}
	}

	/// <summary>
	/// Настройки одной кодировки: включена ли она и значения её свойств
	/// </summary>
	public class BarcodeEncoding
	{
		private List<FieldValue> fields = new List<FieldValue>();

		public string Name { get; set; }

		public bool Enabled { get; set; }

		public List<FieldValue> Fields
		{
			get { return fields; }
			set { fields = value; }
		}

		/// <summary>
		/// Задаёт значение свойства, заменяя прежнее с тем же именем
		/// </summary>
		public void SetField(string name, object value)
		{
			foreach (FieldValue fv in fields)
			{
				if (fv.FieldName == name)
				{
					fv.Value = value;
					return;
				}
			}
			FieldValue field = new FieldValue();
			field.FieldName = name;
			field.Value = value;
			fields.Add(field);
		}
	}
}
