/*
 * Declares the shared contracts for moving warehouse data between exchange files and storage:
 * notification delegates, format and bad-row enums, converter interfaces, and plug-in hook
 * interfaces for documents and tables. IDataConverter pairs each Get...FileName lookup with an
 * Import...AndUpload method taking a path string, and adds export methods for documents and
 * arbitrary objects. The import and export processor interfaces expose per-item and per-row hooks
 * alongside whole-document methods. Two further namespaces hold standalone enums for formula
 * tokens and angle units.
 */
using System;
using System.Collections;
using Alnotor.Warehouse;


namespace Alnotor.ZalvaVik
{
    public delegate void WorkCompletedEventHandler(object sender, WorkCompleteInfo e);
    /// <summary>
    /// Type of IDataConverter.ProgressChanged, so subscribers receive a ProgressInfo with each
    /// notification.
    /// </summary>
    public delegate void ProgressEventHandler(object sender, ProgressInfo e);

	/// <summary>
	/// Csv and CsvComma are separate members, so any switch over this enum needs a case for each.
	/// </summary>
	public enum ExchangeFormat
	{
        Xls,
        Csv,
        CsvComma,
        Xlsx,
        Xml
	}


	/// <summary>
	/// Member names are lowercase, so parsing them from text with the default case-sensitive
	/// Enum.Parse must match that case.
	/// </summary>
	public enum IncorrectRowBehaviorEnum
	{
		error,
		warn,
		silent
    }
    /// <summary>
    /// Connector has only a setter, so an implementation receives the connector but callers cannot
    /// read it back.
    /// </summary>
    public interface IXlsDocumentConverter
    {
        StorageConnector Connector { set; }
        void ConvertDocument(string downloadConvertFolder, string downloadTemplatesFolder, Document doc);
        void ConvertObject(string downloadConvertFolder, string downloadTemplatesFolder, object obj, string shortfileNameNoExt);
    }

	/// <summary>
	/// Data converter interface: what the synchronizer asks of a file format's converter
	/// </summary>
	public interface IDataConverter
	{
		event ProgressEventHandler ProgressChanged;
		bool IsGoodBad { get; set; }
		bool OverwriteOutputFiles { get; set; }
		bool NotReadFirstString { get; set; }
		bool WereWarnings { get; }
		string GetExtension();

		FilePathWithTemplate[] GetProductsFileNames();
		/// <summary>
		/// The path is passed by ref, so an implementation can replace the caller's path with a new
		/// location.
		/// </summary>
		bool MoveToTemp(ref string sourceFilePath);
		void MoveIsGoodBad(bool IsGood, string sourceFilePath, bool move = true);
		/// <summary>
		/// Products alone have separate begin, per-file import, end and reset calls;
		/// overwriteExisting defaults to true in both Begin and Import.
		/// </summary>
		void BeginUploadProducts(bool overwriteExisting = true);
		void ImportProductsAndUpload(FilePathWithTemplate source, bool overwriteExisting = true);
		void EndUploadProducts();
		void ResetUploadProducts();
		string GetUsersFileName();
		void ImportUsersAndUpload(string upSourceFilePath, bool overwriteAllExisting = true);
		string GetPalletsFileName();
		void ImportPalletsAndUpload(string sourceFilePath);
		/// <summary>
		/// Try-style lookup: the bool result comes with the file name in an out parameter.
		/// </summary>
		bool GetTableFilename(string tableName, out string filename);
		void ImportTableAndUpload(string tableFilename, DocumentTableInfo tableInfo);
		string GetCellsFileName();
		void ImportCellsAndUpload(string upSourceFilePath, bool overwriteExisting = true);
		string[] GetDocumentFilenames();
		void ImportDocumentAndUpload(string sourceName);
		void ExportDocument(Document doc);
		void ExportObject(object obj, string fileName);
	}

	/// <summary>
	/// Converter that can skip bad rows: how many it skipped.
	/// </summary>
	public interface ISkippedRows
	{
		int RowsCount { get; }
	}

	/// <summary>
	/// A plug-in processor that wants to know where the converter works.
	/// </summary>
	public interface IProcessorParams
	{
		string ConvertFolder { get; set; }
		string TemplatesFolder { get; set; }
		string FilePath { get; set; }
		DocumentTemplateInfo DocTemplate { get; set; }
	}

	/// <summary>
	/// Pairs a caught exception with the template item being converted when it was thrown.
	/// </summary>
	public class DocumentItemConvertionExceptionInfo
	{
		public Exception Exception { get; set; }
		public DocumentTemplateItemInfo TemplateItem { get; set; }
	}

	public class TableExchangeEventArgs : EventArgs
	{
		public RowCollection Rows { get; set; }
		public Row Row { get; set; }
		public bool Handled { get; set; }
	}

	/// <summary>
	/// Document import plug-in (DocType.cs in the upload templates folder).
	/// </summary>
	public interface IDocumentImportProcessor
	{
		bool OnPreImport(IStorageAccessProvider storageAccessProvider, DocumentType docType);
		/// <summary>
		/// ImportDocFull returns a whole Document from a file name and folders, while the other
		/// hooks work on one item or table row at a time.
		/// </summary>
		bool IsImportFullDocument { get; }
		Document ImportDocFull(DocumentType docType, string fileName, string convertFolder, string templatesFolder);
		DocumentItem OnPreDocItem(Document doc);
		bool OnPostDocItem(DocumentType docType, DocumentItem item);
		Row OnPreDocTableRow(Document doc, DocumentTableInfo tableInfo);
		bool OnPostDocTableRow(DocumentType docType, DocumentTableInfo tableInfo, Row row);
		void OnPostImport(DocumentType docType, Document doc);
	}

	/// <summary>
	/// Document export plug-in (DocType.cs in the download templates folder).
	/// </summary>
	public interface IDocumentExportProcessor
	{
		bool OnPreExport(IStorageAccessProvider storageAccessProvider, DocumentType docType, Document doc);
		/// <summary>
		/// Mirrors the import hooks, but ExportDocFull returns nothing and the per-item and per-row
		/// pre-hooks return bool.
		/// </summary>
		bool IsExportFullDocument { get; }
		void ExportDocFull(DocumentType docType, Document doc, string convertFolder, string templatesFolder);
		bool OnPreDocItem(DocumentType docType, DocumentItem item);
		void OnPostDocItem(DocumentType docType, DocumentItem item);
		bool OnPreDocTableRow(DocumentTableInfo tableInfo, Row row);
		void OnPostDocTableRow(DocumentTableInfo tableInfo, Row row);
		void OnPostExport(DocumentType docType, Document doc);
	}

	public interface ITableProcessor
	{
		RowCollection OnPreTable(DocumentTableInfo tableInfo);
		/// <summary>
		/// Rows are passed by ref, so a processor can swap in a different collection;
		/// OnPostTableRow does the same for a single row.
		/// </summary>
		void OnPostTable(DocumentTableInfo tableInfo, ref RowCollection rows);

		Row OnPreTableRow(DocumentTableInfo tableInfo);
		bool OnPostTableRow(DocumentTableInfo tableInfo, ref Row row);

		/// <summary>
		/// Parses one text row against a schema given as a string array; the parsed values come
		/// back through the out list.
		/// </summary>
		bool ParseRow(string textRow, DocumentTableInfo tableInfo, string[] schema, out IList result);
	}
}
namespace ExcelFormulaParser
{
    /// <summary>
    /// Finer classification of a token, used alongside ExcelFormulaTokenType.
    /// </summary>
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
    /// <summary>
    /// Main category of a token.
    /// </summary>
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
    /// <summary>
    /// Angle units: radians, degrees and gradians.
    /// </summary>
    public enum Mode
    {
        RAD,
        DEG,
        GRAD,
    };
}
