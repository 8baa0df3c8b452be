using System.Security.Cryptography;
using Alnotor.Warehouse;
using ICSharpCode.SharpZipLib.Zip;
using MathParser;
using SharpAdbClient;
using System.Windows.Forms;

namespace Alnotor.ZalvaVik
{
	public enum ExchangeFormat
	{
        Xls,
        Csv,
        CsvComma
	}

    public enum AndroidExchangeMode
    {
        MTP,
        ADB
    }

	/// <summary>
	/// Data converter interface
	/// </summary>
	public interface IDataConverter
	{
		/// <summary>
		/// Products source
		/// </summary>
		ProductsBook GetProductsBook();
		/// <summary>
		/// Pallets source
		/// </summary>
		PalletsBook GetPalletsBook();
		/// <summary>
		/// Cells source
		/// </summary>
		CellCollection GetCells();
		/// <summary>
		/// Documents source
		/// </summary>
		DocumentCollection GetDocuments();
		void BeginConvertDocuments();
		void ConvertDocument(Document doc);
		void EndConvertDocuments();
		string GetExtension();
	}

    public delegate void WorkCompletedEventHandler(object sender, WorkCompleteInfo e);
    public delegate void ProgressEventHandler(object sender, ProgressInfo e);

}
