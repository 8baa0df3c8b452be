using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Alnotor.RFID.ISO
{
	/// <summary>
	/// Список элементов AFI
	/// </summary>
	[ComVisible(true)]
	[Guid("CE41A2F9-1FC9-4848-9E3D-6353A7EF05C0")]
	public class AfiCollection : System.Collections.Generic.List<Afi>
	{
		/// <summary>
		/// Добавление AFI в качестве элемента списка
		/// </summary>
		public void Add(Afi afi)
		{
			base.Add(afi);
		}
	}

	/// <summary>
	/// Класс описывающий группу блоков
	/// </summary>
	public class DataElementCollection : KeyedCollection<RelativeOid, DataElement>
	{
		#region Ctor
		
		public DataElementCollection()
			: base()
		{
		}

		#endregion
		#region Keyed stuff

		/// <summary>
		/// Получения ключа для элемента в коллекции
		/// </summary>
		protected override RelativeOid GetKeyForItem(DataElement item)
		{
			return item.RelativeOid;
		}

		/// <summary>
		/// Получения элемента по ключу
		/// </summary>
		public DataElement GetElement(RelativeOid oid)
		{
			return base[oid];
		}

		/// <summary>
		/// Получения значения по ключу
		/// </summary>
		public string this[RelativeOid oid]
		{
			get
			{
				if (!Contains(oid))
					return null;
				return base[oid].Value;
			}
			set
			{
				if (!Contains(oid))
				{
					Add(new DataElement(oid, value));
					return;
				}
				var el = GetElement(oid);
				if ((object)(el.RelativeOid) == (object)oid)
				{
					el.Value = value;
					return;
				}
				base.Remove(el);
				Add(new DataElement(oid, value));
			}
		}

		#endregion
	}

	/// <summary>
	/// Класс c данными блока
	/// </summary>
	public partial class DataElement : IBinaryEncodable
	{
		private bool _shouldBeLocked;

		#region Ctor

		public DataElement(RelativeOid relativeOid, string value)
		{
			RelativeOid = relativeOid;
			Value = value;
		}

		#endregion

		#region Fields

		/// <summary>
		/// Смещение в блоке данных
		/// </summary>
		public RelativeOid RelativeOid { get; private set; }

		/// <summary>
		/// Строка с ошибкой
		/// </summary>
		public string ErrorString { get; set; }

		/// <summary>
		/// Флаг корректности данных
		/// </summary>
		public bool IsValid
		{
			get { return string.IsNullOrEmpty(ErrorString); }
		}

		/// <summary>
		/// Текущее значение ссылки в виде строки
		/// </summary>
		public string Value { get; set; }

		public bool Lock
		{
			get
			{
				return _shouldBeLocked || RelativeOid.Lock;
			}
			set { _shouldBeLocked = value; }
		}

		#endregion

		#region In/Out mapping

		/// <summary>
		/// Сырые данные для чтения метки через NativeSerial IRP
		/// </summary>
		internal byte[] NativeBytes { get; set; }

		/// <summary>
		/// Сырые данные для чтения метки через NativeSerial IRP
		/// </summary>
		internal string NativeHex
		{
			get
			{
				if (NativeBytes != null)
					return HexString.GetString(NativeBytes);
				return string.Empty;
			}
		}

		#endregion

		public override string ToString()
		{
			return RelativeOid.DisplayName + " = " + (Value == null ? "(null)" : "«" + Value + "»");
		}
	}
}
