namespace Alnotor.Warehouse.Compact
{
	/// <summary>
	/// Read back by Download and GetUploaderDoc, which ignore the whole package if AppId does not
	/// match the current profile.
	/// </summary>
	public class ExchangeInfo
	{
		public string AppId { get; set; }
		public DeviceInfo Device { get; set; }
		// Информация о версиях справочников (нужно, чтобы путем некорректных манипуляций не потерять данные в базе, возможно, придется отказаться)
		public InvokeArgs BooksVersion { get; set; }
		// Также версии таблиц (нужно, чтобы не хранить сколь угодно долго все таблицы, а последний раз их передать полностью и регулярно их схлопывать)
		public Alnotor.Warehouse.InvokeArgs TablesVersion { get; set; }
		/// <summary>
		/// A null or empty value forces a full products book.
		/// </summary>
		public string ProductsVersion { get; set; }


	}
}
