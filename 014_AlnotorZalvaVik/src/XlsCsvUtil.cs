using System;
using System.Collections;
using Alnotor.Warehouse;


namespace Alnotor.ZalvaVik
{
    public delegate void WorkCompletedEventHandler(object sender, WorkCompleteInfo e);
    public delegate void ProgressEventHandler(object sender, ProgressInfo e);

	public enum ExchangeFormat
	{
        Xls,
        Csv,
        CsvComma,
        Xlsx,
        Xml
	}


	/// <summary>
	/// error is 0, so an unassigned value of this type means error.
	/// </summary>
	public enum IncorrectRowBehaviorEnum
	{
		error,
		warn,
		silent
    }
    public interface IXlsDocumentConverter
    {
        StorageConnector Connector { set; }
        void ConvertDocument(string downloadConvertFolder, string downloadTemplatesFolder, Document doc);
        void ConvertObject(string downloadConvertFolder, string downloadTemplatesFolder, object obj, string shortfileNameNoExt);
    }

	public interface ITableProcessor
	{
		RowCollection OnPreTable(DocumentTableInfo tableInfo);
		/// <summary>
		/// Rows are passed by ref so the hook can replace the whole collection, not only edit it.
		/// </summary>
		void OnPostTable(DocumentTableInfo tableInfo, ref RowCollection rows);

		Row OnPreTableRow(DocumentTableInfo tableInfo);
		bool OnPostTableRow(DocumentTableInfo tableInfo, ref Row row);

		/// <summary>
		/// Implementations must assign result on every return path, whatever the bool returned.
		/// </summary>
		bool ParseRow(string textRow, DocumentTableInfo tableInfo, string[] schema, out IList result);
	}
}
namespace ExcelFormulaParser
{
    public enum ExcelFormulaTokenSubtype
    {
        Nothing,
        Start,
        Stop,
        Text,
        Number,
        Logical,
        Error,
        Range,
        Math,
        Concatenation,
        Intersection,
        Union
    }
    public enum ExcelFormulaTokenType
    {
        Noop,
        Operand,
        Function,
        Subexpression,
        Argument,
        OperatorPrefix,
        OperatorInfix,
        OperatorPostfix,
        Whitespace,
        Unknown
    }
}
namespace MathParser
{
    public enum Mode
    {
        /// <summary>
        /// RAD is 0, so it is the default mode.
        /// </summary>
        RAD,
        DEG,
        GRAD,
    };
}
