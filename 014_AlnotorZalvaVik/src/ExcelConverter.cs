/*
 * Fills Excel templates with document data on export and reads filled sheets back into documents
 * on import, using NPOI. Export copies a template to a temporary file, runs FillWorksheet on every
 * sheet and then moves the file into place. FillWorksheet first scans column 0 for page markers
 * and collection templates and records them in SheetPage objects; it then writes item, header and
 * footer rows while shifting the sheet and rewriting formulas, and finally drops the marker
 * column. Template values are resolved through Session.ActiveSession, so the document, the current
 * item and the page counters must be set there before each row is processed. Import either builds
 * a DocumentTemplateInfo from a matching template sheet or, when there is none, reads a legacy
 * header row from the data sheet itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Alnotor.Warehouse;
using Alnotor.Data;
using Alnotor.DataCollection;
using Alnotor.DataCollection.Xml;
using Alnotor.DataCollection.DataAccess;
using MultiLang;
using ExcelFormulaParser;

#pragma warning disable 1591

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Класс перекладывает данные в формат Excel файла и обратно
    /// </summary>
    public abstract class ExcelConverter : ConverterBase, IXlsDocumentConverter, ISkippedRows
    {
        /// <summary>
        /// Marker text in column 0 of a template row that opens a paged block; that row becomes the
        /// first header row of the new SheetPage.
        /// </summary>
        private const string PAGE_BEGIN_MARKER = "PAGE_BEGIN";
        /// <summary>
        /// Marker in column 0 that closes a paged block. Its row is stored as the last footer row,
        /// and the scanner goes back to the default state.
        /// </summary>
        private const string PAGE_END_MARKER = "PAGE_END";
        /// <summary>
        /// Marks a footer row that is written only after the last chunk of a page; for earlier
        /// chunks that footer row is skipped.
        /// </summary>
        private const string PAGE_END_FINAL_ROW = "PAGE_END_FINAL_ROW";
        /// <summary>
        /// Session variables set while filling: PAGE_NUMBER is the zero-based running chunk number
        /// across all pages of the sheet, and PAGES_COUNT is the number of chunks of the current
        /// page.
        /// </summary>
        private const string PAGE_NUMBER_SESSION_VARIABLE = "PAGE_NUMBER";
        private const string PAGES_COUNT_SESSION_VARIABLE = "PAGES_COUNT";
        /// <summary>
        /// PAGE_ITEM_NUMBER is the 1-based position of the item within its chunk; ITEM_NUMBER is
        /// the 1-based position counted across all chunks and pages of the sheet.
        /// </summary>
        private const string PAGE_ITEM_NUMBER_SESSION_VARIABLE = "PAGE_ITEM_NUMBER";
        private const string DOCUMENT_ITEM_NUMBER_SESSION_VARIABLE = "ITEM_NUMBER";
        /// <summary>
        /// PageItems holds the current chunk's item list, and Item holds the object being written
        /// or read, so row placeholders can refer to it.
        /// </summary>
        private const string PAGE_ITEMS_SESSION_VARIABLE = "PageItems";
        private const string DOCUMENT_ITEM_SESSION_VARIABLE = "Item";
        private const int COUNT_PARTIAL = 100;

        /// <summary>
        /// States of the column-0 scanner in FillWorksheet. Default processes rows in place, Header
        /// collects page header rows, and Footer collects the rows that follow a collection
        /// template.
        /// </summary>
        private enum State
        {
            Default,
            Header,
            Template,
            Footer,
        }

        /// <summary>
        /// Describes one block of rows: the collection template row, the header rows before it and
        /// the footer rows after it. SheetPage keeps one instance for the rows on the real sheet
        /// and one for their copies on the scratch sheet.
        /// </summary>
        protected class TEMPLATE
        {
            public IRow Row;

            private List<IRow> _listHeader = new List<IRow>();
            public IList<IRow> Header { get { return _listHeader; } }
            private List<IRow> _listFooter = new List<IRow>();
            public IList<IRow> Footer { get { return _listFooter; } }

            /// <summary>
            /// HeaderFirst is the row number of the first header row, or 0 when there are none;
            /// HeaderLast adds the count, so it is one past the last header row when the rows are
            /// contiguous.
            /// </summary>
            public int HeaderFirst { get { return Header.Count == 0 ? 0 : Header[0].RowNum; } }
            public int HeaderLast { get { return HeaderFirst + Header.Count; } }

            /// <summary>
            /// -1 means no template row has been set.
            /// </summary>
            public int RowIndex { get { return Row == null ? -1 : Row.RowNum; } }

            public int FooterFirst { get { return Footer.Count == 0 ? 0 : Footer[0].RowNum; } }
            public int FooterLast { get { return FooterFirst + Footer.Count; } }
        }

        /// <summary>
        /// Holds one paged block found in a template sheet. It owns a scratch sheet in the same
        /// workbook, where header, template and footer rows are copied with their formulas stored
        /// as relative text, so they can be stamped out again at any row. Dispose removes that
        /// sheet.
        /// </summary>
        protected class SheetPage : IDisposable
        {
            private ISheet _sheet;

            private TEMPLATE _original = new TEMPLATE();
            public TEMPLATE Original { get { return _original; } }

            private TEMPLATE _copy = new TEMPLATE();
            public TEMPLATE Copy { get { return _copy; } }

            /// <summary>
            /// Chunks of the collection items. Each chunk is written as one page with its own
            /// header and footer copy, and the first chunk reuses the original rows.
            /// </summary>
            private List<ArrayList> _collection = new List<ArrayList>();
            public List<ArrayList> Collection { get { return _collection; } }

            /// <summary>
            /// Next free row on the scratch sheet; every copy placed there takes this index and
            /// advances it.
            /// </summary>
            private int _nCopyIndex;

            public int HeaderLength { get { return Copy.Header.Count; } }

            /// <summary>
            /// Indexes, counted from the first footer row, of the footer rows marked
            /// PAGE_END_FINAL_ROW.
            /// </summary>
            private HashSet<int> _indexFooterFinalRows = new HashSet<int>();

            public HashSet<int> IndexFooterFinalRows
            {
                get
                {
                    return _indexFooterFinalRows;
                }
            }

            /// <summary>
            /// Duplicates are ignored, so Count equals the number of distinct final-only footer
            /// rows, which FillWorksheet subtracts when it advances past a footer.
            /// </summary>
            public void AddIndexFooterFinalRows(int index)
            {
                if (!_indexFooterFinalRows.Contains(index))
                    _indexFooterFinalRows.Add(index);
            }

            public int FooterLength { get { return Copy.Footer.Count; } }

            /// <summary>
            /// The scratch sheet is created in the template's own workbook, so SheetUtil.CopyRow
            /// can move rows between it and the sheet being filled.
            /// </summary>
            public SheetPage(IWorkbook workbook)
            {
                _sheet = workbook.CreateSheet();
            }

            /// <summary>
            /// Removes the scratch sheet by its current index and clears the field, so a second
            /// call does nothing. FillWorksheet calls this in a finally block, so the scratch sheet
            /// is removed even when filling fails.
            /// </summary>
            public void Dispose()
            {
                if (_sheet != null)
                {
                    IWorkbook workbook = _sheet.Workbook;
                    workbook.RemoveSheetAt(workbook.GetSheetIndex(_sheet));

                    _sheet = null;
                }
            }

            /// <summary>
            /// Header rows are copied together with their height, so repeated page headers keep it.
            /// </summary>
            public void AddHeader(IRow row)
            {
                Original.Header.Add(row);

                row = CopyRow(row, true);

                Copy.Header.Add(row);
            }
            /// <summary>
            /// Stores the template row and loads the items it names. The text may end in a page
            /// size, as in '{Items:20}': the colon is found at index 6, the two characters between
            /// it and the closing brace parse to 20, and the lookup uses '{Items}'. Without a
            /// colon, or when the number does not parse, the page size is Int32.MaxValue.
            /// </summary>
            public void SetTemplate(IRow row, string strTemplate)
            {
                Original.Row = row;

                Copy.Row = CopyRow(row);

                // Collection is cleared before the lookup, so when the template resolves to
                // nothing the page keeps no chunks and FillWorksheet writes no rows for it.
                Collection.Clear();

                strTemplate = strTemplate.Trim();

                int nCount;
                int nIndex;

                nIndex = strTemplate.IndexOf(':');
                if( nIndex == -1 )
                    nCount = Int32.MaxValue;
                else
                {
                    // The length leaves out the last character, taken to be the closing brace; '}'
                    // is added back to the name below.
                    if (!Int32.TryParse(strTemplate.Substring(nIndex + 1, strTemplate.Length - nIndex - 2), out nCount))
                        nCount = Int32.MaxValue;

                    strTemplate = strTemplate.Substring(0, nIndex) + "}";
                }

                IEnumerable items = null;
                object itemsValue = Session.ActiveSession.FindTemplateValue(strTemplate);
                // A DocumentTable is iterated through its Rows, any other enumerable value is used
                // as it is, and anything else ends the method.
                if (itemsValue is DocumentTable)
                    items = (itemsValue as DocumentTable).Rows;
                else
                    items = (itemsValue as IEnumerable);

                if (items == null)
                    return;

                ArrayList list = new ArrayList();

                Collection.Add(list);

                // Without header rows there is nothing to repeat per page, so all items go into a
                // single chunk whatever the page size.
                if (Original.Header.Count == 0)
                {
                    foreach (object item in items)
                        list.Add(item);
                }
                else if (nCount > 0)
                {
                    // A new chunk starts only when an item arrives after nCount items, so 40 items
                    // with a size of 20 give two chunks and no empty third one. A size of zero or
                    // less with headers leaves the single chunk empty.
                    int i = 0;
                    foreach (object item in items)
                    {
                        if (i == nCount)
                        {
                            list = new ArrayList();

                            Collection.Add(list);

                            i = 0;
                        }

                        list.Add(item);

                        i++;
                    }
                }

                // An empty last chunk gets one null item, so the page still produces one template
                // row, with Item set to null in the session while it is filled.
                if (list.Count == 0)
                    list.Add(null);
            }

            /// <summary>
            /// Footer copies are made without copying the row height, unlike header copies.
            /// </summary>
            public void AddFooter(IRow row)
            {
                Original.Footer.Add(row);

                row = CopyRow(row);

                Copy.Footer.Add(row);
            }

            /// <summary>
            /// Places a copy of a scratch-sheet row at nDstRow of dstSheet. srcRow must be one of
            /// the Copy rows, because its RowNum is read on the scratch sheet; a null source just
            /// creates an empty row.
            /// </summary>
            public IRow CopyRow(IRow srcRow, ISheet dstSheet, int nDstRow,bool setHeight = false)
            {
                if (srcRow == null)
                    return dstSheet.CreateRow(nDstRow);

                IRow row = SheetUtil.CopyRow(_sheet, srcRow.RowNum, dstSheet, nDstRow);
                if (setHeight)
                {
                    row.Height = srcRow.Height;
                }
                return row;
            }

            /// <summary>
            /// Copies a row from the real sheet to the next scratch row and turns its formulas into
            /// relative text measured from the row's original position, so they can later be
            /// rebuilt for any target row. After Dispose it returns the row itself unchanged.
            /// </summary>
            private IRow CopyRow(IRow row, bool setHeight = false)
            {
                if (_sheet == null)
                    return row;

                if (row == null)
                    return _sheet.CreateRow(_nCopyIndex++);

                IRow newRow = SheetUtil.CopyRow(row.Sheet, row.RowNum, _sheet, _nCopyIndex++);
                if (setHeight)
                {
                    newRow.Height = row.Height;
                }
                return ToRelative(newRow, row.RowNum);
            }

        }

        /// <summary>
        /// Pairs a template cell with its placeholder text.
        /// </summary>
        protected class TemplateItem
        {
            public ICell Cell;
            public string Template;
        }

        public ExcelConverter() : this(null)
        {
        }

        /// <summary>
        /// Called after formulas are adjusted whenever rows are inserted at nIndex, with the number
        /// of rows inserted, so that a subclass can adjust row breaks for the same insertion.
        /// </summary>
        protected abstract void AdjustRowBreaks(ISheet sheet, int nIndex, int nCount);

        /// <summary>
        /// For each document type name, the compiled custom converter found for it. Types without
        /// one are not stored and are looked up again on each export.
        /// </summary>
        protected Dictionary<string, IXlsDocumentConverter> _dictDocConverters = new Dictionary<string, IXlsDocumentConverter>();

        /// <summary>
        /// When true, ProcessRow escapes the \x1d character in text values before writing them.
        /// </summary>
        protected bool isXlsxConverter;
        public ExcelConverter(IStorageAccessProvider exchangeProvider)
            : base(exchangeProvider)
        {
        }

        static ExcelConverter()
        {
            //хак. здесь требуется инициализация чтобы корректно десериализовался
            //Variant.ValueType. При попытке считать файл на строна мобильного клиента может быть
            //не проинициализирован SerializationContext.DefaultReader. Его не имеет смысла
            //инициализировать на стороне устройства, поскольку задача на десериализацию всегда
            //происходит на стороне сервера.
            if (SerializationContext.DefaultReader == null)
            {
                SerializationContext.DefaultReader = new XmlSerializationReader(Path.GetTempPath());
            }
        }


        /// <summary>
        /// Compiles a C# source file into an assembly and returns an instance of the first type in
        /// it that implements IXlsDocumentConverter, created through its parameterless constructor.
        /// A missing or empty file, a failed build or the lack of such a type gives null; any
        /// exception is logged and also gives null.
        /// </summary>
        protected IXlsDocumentConverter GetDocumentConverter(string strFileName)
        {
            try
            {
                if (!File.Exists(strFileName))
                {
                    return null;
                }

                string strConverter = null;
                using (StreamReader sr = new StreamReader(strFileName))
                {
                    strConverter = sr.ReadToEnd();
                }

                if (string.IsNullOrEmpty(strConverter))
                {
                    return null;
                }

                Assembly assembly = ExchangeHelper.BuildAssembly(strConverter, _listExcludeAssemblies);

                if (assembly == null)
                {
                    return null;
                }

                // Types are checked in the order GetTypes returns them, and the search stops at
                // the first match.
                foreach (Type type in assembly.GetTypes())
                {
                    if (typeof(IXlsDocumentConverter).IsAssignableFrom(type))
                    {
                        return (IXlsDocumentConverter)Activator.CreateInstance(type);
                    }
                }
            }
            catch (Exception ex)
            {
                Alnotor.Log.Write("XlsxConverter::GetXlsxDocumentConverter failed", ex);
            }

            return null;
        }

        /// <summary>
        /// Copies an embedded resource of the type's assembly to fileName, replacing any existing
        /// file. When the resource is missing, an error is logged and no file is written, so
        /// callers must check afterwards that the file exists.
        /// </summary>
        public void WriteResourceToFile(Type type, string resourceName, string fileName)
        {
            using (Stream stream = type.Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    Log.Write("Not found ResourceName " + resourceName, Log.LogType.ERROR);
                    return;
                }
                using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(fileStream);
                    return;
                }
            }
        }

        /// <summary>
        /// Manifest resource names carry a namespace prefix, so the first name ending with the
        /// requested file name is taken. With no match, the name is returned unchanged and the
        /// later resource lookup finds nothing.
        /// </summary>
        private string GetResourceName(Type type, string name) {
            var names = type.Assembly.GetManifestResourceNames();
            foreach (var n in names){
                if (n.EndsWith(name))
                    return n;
            }
            return name;
        }

        /// <summary>
        /// Resolves the generic template path, choosing between the English and Russian file names
        /// through FileSwitcher, and writes the embedded default template there when that file does
        /// not exist.
        /// </summary>
        private void CheckTemplate( string downloadTemplatesFolder, Document doc, out string templPath ){
            templPath = ExchangeHelper.FileSwitcher(downloadTemplatesFolder, "Document" + GetExtension(), "Документ" + GetExtension());
            if (!File.Exists(templPath)){
                Type type = typeof (ExcelConverter);
                var resName = GetResourceName(type, "Document" + GetExtension());
                WriteResourceToFile(type, resName, templPath);
            }
        }
        /// <summary>
        /// Exports a document: it finds the template, works out the output file name and hands both
        /// to ConvertObject. The template lookup tries the document type's own file, then the
        /// generic file on disk, then the generic file extracted from the embedded resource, and
        /// throws only when none of them exists.
        /// </summary>
        public void ConvertDocument( string downloadConvertFolder, string downloadTemplatesFolder, Document doc )
        {
            //Формат шаблона указывается вручную, чтобы не нужно было индивидуально устанавливать справочник расширений
            //каждому клиенту и при подключении мобильной машины подтягивался бы автоматически.            
            string templPath = Path.Combine(downloadTemplatesFolder, doc.DocumentTypeName + GetExtension());

            if (!File.Exists(templPath)){
                CheckTemplate(downloadTemplatesFolder, doc, out templPath);
                // CheckTemplate may fail to write the resource, so the path is checked again, and
                // once more after a fresh FileSwitcher lookup.
                if (!File.Exists(templPath))
                {
                    templPath = ExchangeHelper.FileSwitcher(downloadTemplatesFolder, "Document" + GetExtension(), "Документ" + GetExtension());
                    if (!File.Exists(templPath))
                    {
                        throw new Exception(String.Format( TR.Translate("AcId1w-206", "Template file not found at path '{0}'"), templPath));
                    }
                }
            }

            // Output path settings are loaded on first use; if loading leaves them null, the
            // default name is kept.
            if (this.documentOutputPathTemplates == null)
                this.LoadOutputPathSettings();

            string newDocName = this.GetDocumentName(doc) + GetExtension();

            // A per-type name template replaces the default name only when ProcessFileNameTemplate
            // yields a non-empty result; CleanDocName is then applied to that result.
            if (this.documentOutputPathTemplates != null && this.documentOutputPathTemplates.ContainsKey(doc.DocumentTypeName))
            {
                var template = this.documentOutputPathTemplates[doc.DocumentTypeName];
                template = ProcessFileNameTemplate(doc, template);
                if (!string.IsNullOrEmpty(template))
                {
                    template = CleanDocName(template, false);
                    newDocName = template;
                }
            }

            // A null sheet name leaves the name of the template's first sheet unchanged.
            string sheetName = null;
            ConvertObject(templPath, doc, newDocName, sheetName);
        }

        /// <summary>
        /// Empty body: this overload writes nothing.
        /// </summary>
        public void ConvertObject( string downloadConvertFolder, string downloadTemplatesFolder, object obj, string shortfileNameNoExt )
        {
        }

        public IWorkbook GetWorkbook(string strFileName)
        {
            return GetWorkbook(strFileName, false);
        }

        /// <summary>
        /// Opens the file either read-only or read-write, and lets WorkbookFactory choose the
        /// workbook type from the file content.
        /// </summary>
        public IWorkbook GetWorkbook(string strFileName, bool readOnly)
        {
            return WorkbookFactory.Create( new FileStream(strFileName, FileMode.Open, readOnly ? FileAccess.Read : FileAccess.ReadWrite) );
        }

        /// <summary>
        /// Takes a snapshot of the workbook's sheets, so sheets added or removed while the caller
        /// works through the array, such as SheetPage scratch sheets, neither appear in it nor
        /// disturb the enumeration.
        /// </summary>
        private ISheet[] GetSheets(IWorkbook workbook)
        {
            List<ISheet> list = new List<ISheet>();
            foreach (ISheet sheet in workbook)
            {
                list.Add(sheet);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Fills a copy of the template with obj and writes the result to strDocName. A relative
        /// name is resolved against downloadFolder, and a name without an extension gets the
        /// converter's extension. All work is done in a '.dctmp' file beside the target, which is
        /// moved into place only after the workbook is written, so a failure before that point
        /// leaves the final name untouched.
        /// </summary>
        public void ConvertObject(string strTemplateFileName, object doc, string strDocName, string sheetName = "", string mainObjName = "Document")
        {
            string outputFileName = strDocName;
            if (!Path.IsPathRooted(strDocName))
            {
                outputFileName = Path.Combine(downloadFolder, strDocName);
            }

            if (String.IsNullOrEmpty(Path.GetExtension(outputFileName)))
            {
                outputFileName += GetExtension();
            }

            // создаем временный файл шаблона, в который будем записывать данные
            string strResultFileName = outputFileName + ".dctmp";
            string outputDir = Path.GetDirectoryName(outputFileName);
            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }

            // The temporary file is overwritten if it already exists from an earlier run.
            File.Copy(strTemplateFileName, strResultFileName, true);
            IWorkbook workbook = GetWorkbook(strResultFileName);

            if (workbook == null)
            {
                throw new Exception(string.Format(TR.Translate("AcId2g-207", "Book '{0}'not found"), outputFileName));
            }

            int nSheet = 0;
            foreach (ISheet sheet in GetSheets(workbook))
            {
                // Only the first sheet can be renamed. Names longer than 31 characters are cut,
                // since Excel allows no longer sheet names.
                if (nSheet == 0 && !String.IsNullOrEmpty(sheetName))
                {
                    if (sheetName.Length > 31)
                    {
                        sheetName = sheetName.Substring(0, 31);
                    }

                    workbook.SetSheetName(0, sheetName);
                }

                // Every sheet is filled with the same object, registered under mainObjName.
                FillWorksheet(doc, sheet, mainObjName);

                nSheet++;
            }

            if (nSheet == 0)
            {
                throw new Exception(TR.Translate("AcId3A-208", "No sheets in the book"));
            }

            // When overwriting is off, the target name is replaced by the result of
            // GetNewIncFileName before anything is moved.
            if( !OverwriteOutputFiles )
            {
                outputFileName = GetNewIncFileName(outputFileName);
            }

            // The filled workbook is written back over the temporary file it was opened from.
            using (FileStream fileStream = new FileStream(strResultFileName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                workbook.Write(fileStream);
            }

            workbook.Close();


            // The extra copies always go through GetNewIncFileName, whatever OverwriteOutputFiles
            // says, and they are made before the temporary file is moved.
            if( additionalDownloadFolders != null && additionalDownloadFolders.Length > 0 )
            {
                // Сохраняем копии документа в дополнительных папках
                string onlyFileName = Path.GetFileName( outputFileName );
                foreach( string destDir in additionalDownloadFolders )
                {
                    string dest = Path.Combine( destDir, onlyFileName );
                    dest = GetNewIncFileName( dest );
                    CopyFile( strResultFileName, dest );
                }
            }

            // Перемещаем временный файл на место целевого файла
            MoveFile( strResultFileName, outputFileName );
        }

        /// <summary>
        /// A row counts as valid when it has at least one cell of string type. Null lists, empty
        /// lists and rows holding only numeric, blank or other cells are rejected. Elements are
        /// cast to ICell, so the list must hold cells or nulls.
        /// </summary>
        protected override bool IsReadedValid(IList array)
        {
            if( array == null || array.Count == 0 )
                return false;

            bool isAllErrors = true;
            foreach( ICell cell in array ) 
            {
                if( cell != null && cell.CellType == CellType.String)
                {
                    isAllErrors = false;
                }
            }

            return !isAllErrors;
        }

        /// <summary>
        /// Получить строковое значение ячейки
        /// </summary>
        /// <param name="cell">Ячейка</param>
        /// <returns>Строковое представление значения ячейки</returns>
        private string GetCellStringValue(ICell cell)
        {
            if (cell == null)
            {
                return null;
            }

            if (cell.CellType != CellType.String)
            {
                return null;
            }

            if (String.IsNullOrEmpty(cell.StringCellValue))
            {
                return null;
            }

            // Whitespace-only text passes the empty check above and comes back as an empty string,
            // not null.
            return cell.StringCellValue.Trim();
        }

        /// <summary>
        /// Построить новый раздел шаблона с данными для табличной секции
        /// </summary>
        /// <param name="sheet">Лист документа</param>
        /// <param name="name">Имя секции</param>
        /// <param name="nRow">Индекс первой строки секции</param>
        /// <param name="nColumn">Индекс первой колонки данных секции</param>
        /// <returns>Раздел шаблона с данными для табличной секции</returns>
        private DocumentTemplateSectionInfo GetDocSectionForCollection(ISheet sheet, string name, int nRow, int nColumn)
        {
            // Returns null only when the row does not exist; a row without placeholders still
            // yields a section with no items.
            IRow row = sheet.GetRow(nRow);
            if (row == null)
            {
                return null;
            }

            // проверяем, что в этой строке есть заполнители
            DocumentTemplateSectionInfo newSection = new DocumentTemplateSectionInfo(name);
            newSection.StartRowIndex = nRow;

            // Scanning starts at nColumn and runs to the end of the row, so every placeholder from
            // the start column rightward on this row becomes a field of the section.
            for (int nCell = nColumn; nCell < row.LastCellNum; nCell++)
            {
                ICell cell = row.GetCell(nCell);
                var content = GetCellStringValue(cell);
                if (content != null)
                {
                    if (IsTemplate(content))
                    {
                        // ячейка с заполнителем выглядит примерно так {Item.<Имя_поля>}

                        var fieldName = GetFieldNameFromTemplate(content);
                        DocumentTemplateItemInfo docSectionItem = new DocumentTemplateItemInfo(newSection, fieldName);

                        docSectionItem.OriginalNameValue = content;
                        // Positions are taken from the template sheet and are later read from the
                        // same positions on the data sheet.
                        docSectionItem.Row = cell.RowIndex;
                        docSectionItem.Column = cell.ColumnIndex;
                        newSection.Items.Add(docSectionItem);
                    }
                }
            }

            return newSection;
        }

        /// <summary>
        /// Построить шаблон документа по переданному листу документа
        /// </summary>
        /// <param name="templateName">Имя шаблона</param>
        /// <param name="docType">Тип документа</param>
        /// <param name="sheet">Лист шаблона</param>
        /// <param name="nCurrentRow">Строка, в которой шаблона документов не должно быть</param>
        /// <returns>Шаблон документа</returns>
        private DocumentTemplateInfo BuildTemplate(string templateName, DocumentType docType, ISheet sheet, ref int nCurrentRow, out bool shiftColumnForCollections)
        {
            // Collects every placeholder cell from nCurrentRow to the end of the sheet, which
            // leaves nCurrentRow one past the last row, and then sorts the placeholders into
            // sections.
            DocumentTemplateInfo result = new DocumentTemplateInfo(templateName);

            // Признак того, что в листе шаблона была обнаружена секция табличной части документа, 
            // которая располагается горизонтально. Такую секцию мы будем считать служебной, а колонки, 
            // в которой она располагается считать служебной колонкой. 
            // Для такой секции мы должны проигнорировать колонку, порядковый индекс которой меньше чем нужно
            shiftColumnForCollections = false;

            // Поиск всех заполнителей
            List<ICell> templates = new List<ICell>();

            // Словарь для сбора ячеек шаблонов строк табличных частей,
            // используется для корректного поиска начала исторической ТЧ "ОБЪЯВЛЕННЫЕ ТОВАРЫ"
            Dictionary<string, ICell> addrItemToCell = new Dictionary<string, ICell>();

            // First pass: gather placeholders row by row and, within a row, column by column.
            while (nCurrentRow <= sheet.LastRowNum)
            {
                IRow row = sheet.GetRow(nCurrentRow);
                if (row != null)
                {
                    for (int nCell = row.FirstCellNum; nCell < row.LastCellNum; nCell++)
                    {
                        ICell cell = row.GetCell(nCell);
                        var content = GetCellStringValue(cell);
                        if (content != null && IsTemplate(content))
                        {
                            templates.Add(cell);
                            if (IsCollectionItemTemplate(content))
                            {
                                // Item placeholders are keyed as 'row:column', so a cell at row 5,
                                // column 2 is stored as '5:2'. This lets the cells claimed by a
                                // collection section be removed by position.
                                addrItemToCell[cell.RowIndex.ToString() + ":" + cell.ColumnIndex.ToString()] = cell;
                            }
                        }
                    }
                }

                nCurrentRow++;
            }

            DocumentTemplateSectionInfo docSection = null;
            foreach (var cell in templates)
            {
                var content = cell.StringCellValue.Trim();

                // A collection placeholder opens a horizontal section made of the placeholders to
                // its right on the same row. The collection test runs before the document-field
                // test.
                if (IsDocumentCollectionTemplate(content, docType))
                {
                    var name = GetFieldNameFromTemplate(content);
                    var section = GetDocSectionForCollection(sheet, name, cell.RowIndex, cell.ColumnIndex + 1);

                    if (section != null)
                    {
                        foreach (var docSectionItem in section.Items)
                        {
                            var ndx = docSectionItem.Row.ToString() + ":" + docSectionItem.Column.ToString();
                            if(addrItemToCell.ContainsKey(ndx))
                                addrItemToCell.Remove(ndx);
                        }
                        // Set as soon as any collection section is found; field columns are then
                        // read one column to the left on the data sheet.
                        shiftColumnForCollections = true;
                        result.Sections.Add(section);
                    }
                }
                else if (IsDocumentFieldTemplate(content))
                {
                    // All document field placeholders share one 'Document' section, created for
                    // the first of them.
                    if (docSection == null)
                    {
                        docSection = new DocumentTemplateSectionInfo("Document");
                    }

                    var fieldName = GetFieldNameFromTemplate(content);
                    DocumentTemplateItemInfo docSectionItem = new DocumentTemplateItemInfo(docSection,fieldName);

                    docSectionItem.OriginalNameValue = content;
                    docSectionItem.Row = cell.RowIndex;
                    docSectionItem.Column = cell.ColumnIndex;
                    docSection.Items.Add(docSectionItem);
                }
            }

            // Добавляем последнюю секцию строк табличной части товаров  
            // те секции строк, которые вообще не распознаются как секции документов
            // добавляем в исторические объявленные товары, но только если им не нашлось
            // места при распознавании ТЧ по заголовкам
            if (addrItemToCell.Count > 0)
            {
                // берем самую левую ячейку
                var cell = addrItemToCell.Values.Where(entry => entry.ColumnIndex ==
                    addrItemToCell.Values.Min(x => x.ColumnIndex)).First();

                // The leftmost of the unclaimed item placeholders is taken; when several share
                // that column, the first in the dictionary's enumeration wins. Its row and column
                // start the 'DeclaredItems' section, so only placeholders from that cell rightward
                // on that row are used.
                if (cell != null)
                {
                    var section = GetDocSectionForCollection(sheet, "DeclaredItems",
                    cell.RowIndex, cell.ColumnIndex);

                    if (section != null)
                    {
                        result.Sections.Add(section);
                    }
                }
            }


            // The document header section is added last. ConvertDocumentWithTemplate looks it up
            // by name and skips it when walking the other sections.
            if (docSection != null)
            {
                result.Sections.Add(docSection);
            }
            return result;
        }

        /// <summary>
        /// Прочитать в словарь значения заполнителей листа шаблона приемки у поставщика
        /// </summary>
        /// <param name="sheet">Лист</param>
        /// <param name="nCurrentRow">Текущая строка</param>
        /// <returns>Относительные адреса с заполнителя в словаре сохраняются относительно колонки, так как потом должны соответствовать полям списка элементов.</returns>
        private IDictionary<int, string> ReadTemplate(ISheet sheet, ref int nCurrentRow)
        {
            // Reads the legacy layout, in which the first row with recognised names is the column
            // header. A string cell is either a name with a 'конец:' or 'finish:' prefix, which
            // ends the row after it, or an obsolete name known to DocumentNames; other text is
            // ignored. For example, 'Finish:Quantity' in column 4 gives 4 -> '{Item.Quantity}' and
            // stops the row.
            Dictionary<int, string> dict = new Dictionary<int, string>();
            while (nCurrentRow <= sheet.LastRowNum)
            {
                IRow row = sheet.GetRow(nCurrentRow);
                if (row != null)
                {
                    for (int nCell = row.FirstCellNum; nCell < row.LastCellNum; nCell++)
                    {
                        ICell cell = row.GetCell(nCell);
                        if (cell != null && cell.CellType == CellType.String &&
                               !String.IsNullOrEmpty(cell.StringCellValue))
                        {
                            var cellContent = cell.StringCellValue.Trim();

                            bool bIsLast = false;
                            string strName;
                            // The prefix checks ignore case, and a prefixed name is used without
                            // passing through TranslateObsoleteName.
                            if (cellContent.ToLower().StartsWith("конец:"))
                            {
                                cellContent = cellContent.Substring(6);
                                bIsLast = true;
                            }
                            else if (cellContent.ToLower().StartsWith("finish:"))
                            {
                                cellContent = cellContent.Substring(7);
                                bIsLast = true;
                            }
                            else
                            {
                                bool isObsolete;
                                cellContent = DocumentNames.TranslateObsoleteName(cellContent, out isObsolete);

                                // Only names that TranslateObsoleteName reports as obsolete are
                                // accepted; any other text in the row is skipped.
                                if (!isObsolete)
                                {
                                    continue;
                                }
                            }

                            strName = string.Format("{{Item.{0}}}", cellContent);

                            dict.Add(cell.ColumnIndex, strName);

                            if (bIsLast)
                            {
                                break;
                            }
                        }
                    }

                    // Scanning stops at the first row that produced entries; earlier rows are
                    // passed over.
                    if (dict.Count > 0)
                    {
                        break;
                    }
                }

                nCurrentRow++;
            }

            // Moves past the header row, so the caller's loop starts at the first data row. When
            // no header row was found, the index ends two past the last row number and the
            // dictionary is empty.
            nCurrentRow++;

            return dict;
        }

        /// <summary>
        /// Writes one cell's value into the session under the placeholder text, after mapping
        /// obsolete names to current ones. Formulas use their cached result type. Blank, error and
        /// other types are ignored, as are strings that are empty after trimming. Numbers in a date
        /// format are passed as DateTime, other numbers as double.
        /// </summary>
        private void SetValueFromCell(string template, ICell cell)
        {
            bool isObsolete;
            template = DocumentNames.TranslateObsoleteName(template, out isObsolete);

            switch (cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType)
            {
                case CellType.String:
                    if (!String.IsNullOrEmpty(cell.StringCellValue.Trim()))
                        Session.ActiveSession.SetTemplateValue(template, cell.StringCellValue.Trim());
                    break;

                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                    {
                        Session.ActiveSession.SetTemplateValue(template, cell.DateCellValue);
                    }
                    else
                    {
                        Session.ActiveSession.SetTemplateValue(template, cell.NumericCellValue);
                    }
                    break;

                case CellType.Boolean:
                    Session.ActiveSession.SetTemplateValue(template, cell.BooleanCellValue);
                    break;
            }
        }

        /// <summary>
        /// Converts a cell to a plain value for the generic reader. A formula cell recurses once
        /// with forFormula set, which switches on the cached result type; that type is never
        /// Formula, so there is no further recursion. Errors become 'ERR' followed by the error
        /// code, and any other type falls back to StringCellValue.
        /// </summary>
        private Object GetValueFromCell(ICell cell, bool forFormula = false)
        {
            switch (forFormula ? cell.CachedFormulaResultType : cell.CellType)
            {
                case CellType.String:
                    return cell.StringCellValue.Trim();

                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                    {
                        return cell.DateCellValue;
                    }
                    else
                    {
                        return cell.NumericCellValue;
                    }

                case CellType.Boolean:
                    return cell.BooleanCellValue;

                case CellType.Error:
                    return "ERR" + cell.ErrorCellValue.ToString();

                case CellType.Formula:
                    return GetValueFromCell(cell, true);

                default:
                    return cell.StringCellValue;
            }
        }
        
        /// <summary>
        /// Rows dropped for conversion errors in the last ConvertDocumentWithTemplate call. The
        /// count is reset at the start of each call, so with several sheets it reflects only the
        /// last one.
        /// </summary>
        int ISkippedRows.RowsCount { get { return skippedRows; } }
        int skippedRows;
        
        /// <summary>
        /// Загрузить новый/преобразовать документ из формата Excel на основе шаблона
        /// </summary>
        /// <param name="document">Документ, который должен быть изменен при преобразовании</param>
        /// <param name="sheetTemplate">Лист шаблона</param>
        /// <param name="sheet">Лист данных</param>
        /// <returns>Обновленный документ</returns>
        protected Document ConvertDocumentWithTemplate(Document document, ISheet sheetTemplate, ISheet sheet, DocumentType docType, IDocumentImportProcessor processor)
        {
            // Reads one data sheet into document using a template built from sheetTemplate. A null
            // document is created here; passing the previous result back in lets several sheets
            // fill the same document.
            int nCurrentRow = sheetTemplate.FirstRowNum;
            bool shiftColumnForCollections;
            DocumentTemplateInfo template = BuildTemplate(docType.Name, docType, sheetTemplate, ref nCurrentRow, out shiftColumnForCollections);
            if (document == null)
            {
                document = new Document();
            }
            document.DocumentTypeName = docType.Name;
            // Placeholders of the form '{Document.Field}' resolve against this session entry, so
            // it must be set before any SetValueFromCell call.
            Session.ActiveSession.SetWithoutEvent("Document", document);

            // Установка значений полей "шапки" документа
            DocumentTemplateSectionInfo section = template.Sections["Document"];
            if (section != null)
            {
                foreach (DocumentTemplateItemInfo item in section.Items)
                {
                    IRow row = sheet.GetRow(item.Row);
                    if (row != null)
                    {
                        // When the template had a horizontal collection section, every field is
                        // read one column to the left of its template position: a field at
                        // template column 3 is read from column 2.
                        ICell cell = row.GetCell(shiftColumnForCollections ? item.Column - 1 : item.Column);
                        if (cell != null)
                        {
                            SetValueFromCell(item.OriginalNameValue, cell);
                        }
                    }
                }
            }

            // The configured behaviour for rows that fail conversion: error aborts the import,
            // warn logs the problem and flags warnings, and any other value drops the row quietly.
            IncorrectRowBehaviorEnum irb = GetIncorrectRowBehavior();
            skippedRows = 0;

            // Установка значений полей элементов
            foreach (DocumentTemplateSectionInfo docSection in template.Sections)
            {
                // The header section was already handled above.
                if (docSection.Name == "Document")
                {
                    continue;
                }

                // The section name must be a document property holding a DocumentItemCollection or
                // a DocumentTable; sections naming anything else are skipped.
                object tableProp = Session.ActiveSession.GetPropertyValue(document, docSection.Name);
                if (tableProp is DocumentItemCollection || tableProp is DocumentTable)
                {
                    IList list = null;
                    DocumentTableInfo tableInfo = null;

                    if( tableProp is DocumentItemCollection )
                    {
                        list = tableProp as IList;
                    } 
                    else if (tableProp is DocumentTable)
                    {
                        list = (tableProp as DocumentTable).Rows;
                        // Table metadata is looked up only when a processor will receive it.
                        if (processor != null)
                        {
                            tableInfo = docType.Tables.FindByName(docSection.Name);
                        }   
                    }
                    else
                    {
                        throw new Exception(string.Format(TR.Translate("AcId6Q-209", "'{0}' is not a table part of the document"), docSection.Name));
                    }

                    // Every row from the section's start to the end of the sheet is read as a data
                    // row; missing rows and rows without cells are skipped.
                    for (int nRow = docSection.StartRowIndex; nRow <= sheet.LastRowNum; nRow++)
                    {
                        var row = sheet.GetRow(nRow);
                        if (row == null)
                        {
                            continue;
                        }

                        if (row.Cells.Count == 0)
                        {
                            continue;
                        }

                        object item = null;

                        // The pre-hook runs before any value is set, with a fresh item or row for
                        // each data row.
                        if (tableProp is DocumentItemCollection)
                        {
                            item = new DocumentItem();

                            if (processor != null)
                                processor.OnPreDocItem(document);
                        }
                        else
                        {
                            item = new Row();

                            if (processor != null)
                                processor.OnPreDocTableRow(document, tableInfo);
                        } 

                        // Item placeholders write into this session entry, so each new item must
                        // be set before its cells are read.
                        Session.ActiveSession.SetWithoutEvent(DOCUMENT_ITEM_SESSION_VARIABLE, item);

                        List<DocumentItemConvertionExceptionInfo> exceptions = new List<DocumentItemConvertionExceptionInfo>();

                        // Conversion errors are collected per cell instead of stopping, so the
                        // whole row can be reported at once.
                        foreach (DocumentTemplateItemInfo docSectionItem in docSection.Items)
                        {
                            var cell = row.GetCell(shiftColumnForCollections ? docSectionItem.Column - 1 : docSectionItem.Column);
                            if (cell != null)
                            {
                                try
                                {
                                    SetValueFromCell(docSectionItem.OriginalNameValue, cell);
                                }
                                catch (Exception ex)
                                {
                                    exceptions.Add(new DocumentItemConvertionExceptionInfo()
                                    {
                                        Exception = ex,
                                        TemplateItem = docSectionItem
                                    });
                                }
                            }
                        }

                        // Пропускаем строки без товаров
                        if ((item is DocumentItem) && ((DocumentItem)item).IsWithoutProduct())
                        {
                            // Rows without a product are dropped before error handling, so their
                            // errors are neither counted nor reported. Table rows have no such
                            // check.
                            continue;
                        }

                        if (exceptions.Count > 0)
                        {
                            skippedRows++;
                            StringBuilder errorsMessage = new StringBuilder();
                            errorsMessage.AppendFormat(TR.Translate("AcId6g-210", "A problem occurred when processing the {0} line of the document. mistakes:"), nRow + 1);
                            errorsMessage.AppendLine();

                            foreach (DocumentItemConvertionExceptionInfo exception in exceptions)
                            {
                                errorsMessage.AppendFormat(TR.Translate("AcId7Q-211", " {0}field, error: "), exception.TemplateItem.Name);
                                errorsMessage.Append(exception.Exception.Message);

                                // Only in error mode is each exception logged separately before
                                // the combined message is thrown.
                                if (irb == IncorrectRowBehaviorEnum.error)
                                {
                                    Log.Write(exception.Exception, Log.LogType.ERROR);
                                }
                            }


                            if (irb == IncorrectRowBehaviorEnum.error)
                            {
                                throw new Exception(errorsMessage.ToString());
                            }
                            else if (irb == IncorrectRowBehaviorEnum.warn)
                            {
                            
                                WereWarnings = true;
                                Log.Write(errorsMessage.ToString(), Log.LogType.ERROR);
                            }
                        }
                        else
                        {
                            // CheckDocumentItem may throw, which aborts the import with the file
                            // row number instead of skipping the row.
                            if (item is DocumentItem)
                                CheckDocumentItem(document, item as DocumentItem, row);

                            // The item is added before the post-hook, which can reject it; a false
                            // result removes it again.
                            list.Add(item);

                            if (processor != null)
                            {   
                                bool needAdd = true;

                                if(tableProp is DocumentItemCollection)
                                    needAdd = processor.OnPostDocItem(docType, item as DocumentItem);
                                else
                                    needAdd = processor.OnPostDocTableRow(docType, tableInfo, item as Row);

                                if (!needAdd)
                                    list.Remove(item);
                            }
                        }
                    }
                }
            }

            return document;
        }


        /// <summary>
        /// Runs the base check and rewraps any failure with the 1-based row number, keeping the
        /// original exception as the inner exception.
        /// </summary>
        protected void CheckDocumentItem( Alnotor.Warehouse.Document doc, Alnotor.Warehouse.DocumentItem docItem, IRow row )
        {
            try
            {
                CheckDocumentItem(doc, docItem);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(TR.Translate("AcId7w-212", "An error occurred while processing lines of the file No. {0}: {1}"), row.RowNum+1, ex.Message), ex);
            }
        }

        /// <summary>
        /// Picks the template sheet for a data sheet. The first data sheet always uses the first
        /// template sheet; later ones need a template sheet, from the second onward, whose trimmed
        /// name matches case-insensitively. Null means the data sheet is not imported.
        /// </summary>
        private ISheet getSheetTemplate(ISheet[] sheets, ISheet[] sheetsTemplate, int index)
        {
            if (index == 0)
            {
                return sheetsTemplate[0];
            }
            var name = sheets[index].SheetName.Trim();
            for (int j = 1; j < sheetsTemplate.Length; j++)
            {
                ISheet sheet = sheetsTemplate[j];

                if (String.Equals(name, sheet.SheetName.Trim(), StringComparison.CurrentCultureIgnoreCase))
                {
                    return sheet;
                }
            }

            return null;
        }

        /// <summary>
        /// Преобразовать файл Excel в документ
        /// </summary>
        /// <param name="file">Путь к преобразуемому док-ту</param>
        /// <param name="docType">Тип документа</param>
        /// <returns>Преобразованный документ</returns>
        protected override Document ConvertDocumentForUpload(string file, DocumentType docType, IDocumentImportProcessor processor)
        {
            // Opens the file read-only and requires a first sheet. The template is the document
            // type's own file or, failing that, the generic one; when no template sheet can be
            // loaded, the data sheet is read in the legacy header-row layout.
            IWorkbook workbook = GetWorkbook(file, true);
            if (workbook == null)
            {
                throw new Exception(string.Format(TR.Translate("AcId8w-214", "Couldn't open the '{0}' file"), file));
            }

            ISheet sheet = workbook.GetSheetAt(0);
            if (sheet == null)
            {
                throw new Exception(TR.Translate("AcId8A-213", "There are no sheets in the book"));
            }

            ISheet sheetTemplate = null;
            IWorkbook templateWorkbook = null;

            string strTemplateFileName = Path.Combine(UploadTemplatesFolder, docType.Name + GetExtension());


            // Если файл не найден, он будет взят от базового класса типа экcселя
            if (!File.Exists(strTemplateFileName))
            {
                strTemplateFileName = ExchangeHelper.FileSwitcher(UploadTemplatesFolder, "Document" + GetExtension(), "Документ" + GetExtension());
            }

            if (File.Exists(strTemplateFileName))
            {
                templateWorkbook = GetWorkbook(strTemplateFileName, true);
                if (templateWorkbook == null)
                {
                    Log.Write(String.Format(TR.Translate("AcId_A-215", "Failed to load the '{0}' template file."), strTemplateFileName));
                }
                else
                {
                    sheetTemplate = templateWorkbook.GetSheetAt(0);
                }
            }

            Document document = null;

            if (sheetTemplate != null)
            {
                ISheet[] sheets = GetSheets(workbook);
                ISheet[] sheetsTemplate = GetSheets(templateWorkbook);

                // All matched sheets fill the same document, each through
                // ConvertDocumentWithTemplate.
                for (int i = 0; i < sheets.Length; i++)
                {
                    sheetTemplate = getSheetTemplate(sheets, sheetsTemplate, i);

                    if (sheetTemplate != null)
                    {
                        sheet = sheets[i];
                        document = ConvertDocumentWithTemplate(document, sheetTemplate, sheet, docType, processor);
                    }
                }
            }
            else
            {
                // Legacy layout: the data sheet is its own template, ReadTemplate finds the header
                // row, and every later row becomes one DeclaredItems entry.
                sheetTemplate = sheet;
                int nRow = sheet.FirstRowNum;
                IDictionary<int, string> dictTemplate = null;
            	dictTemplate = ReadTemplate(sheetTemplate, ref nRow);


                document = new Document();

                Session.ActiveSession.SetWithoutEvent("Document", document);

                for (; nRow <= sheet.LastRowNum; nRow++)
                {
                    IRow row = sheet.GetRow(nRow);
                    if (row == null)
                    {
                        continue;
                    }

                    DocumentItem docItem = new DocumentItem();
                    // Placeholders of the form '{Item.<name>}' write into this session entry.
                    Session.ActiveSession.SetWithoutEvent(DOCUMENT_ITEM_SESSION_VARIABLE, docItem);

                    foreach (var item in dictTemplate)
                    {
                        ICell cell = row.GetCell(item.Key);
                        if (cell != null)
                        {
                            // Only string and numeric results are taken here; unlike
                            // SetValueFromCell, booleans are ignored.
                            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                            switch (type)
                            {
                                case CellType.String:
                                    if (!String.IsNullOrEmpty(cell.StringCellValue.Trim()))
                                        Session.ActiveSession.SetTemplateValue(item.Value, cell.StringCellValue.Trim());
                                    break;
                                case CellType.Numeric:
                                    if (DateUtil.IsCellDateFormatted(cell))
                                    {
                                        Session.ActiveSession.SetTemplateValue(item.Value, cell.DateCellValue);
                                    }
                                    else
                                    {
                                        Session.ActiveSession.SetTemplateValue(item.Value, cell.NumericCellValue);
                                    }
                                    break;
                            }
                        }
                    }

                    // Пропускаем строки без товаров
                    if (String.IsNullOrEmpty(docItem.ProductId))
                    {
                        // A row counts as a product row only when a product id was read.
                        continue;
                    }

                    // When the file gives no packing, the product's base packing is used.
                    if (String.IsNullOrEmpty(docItem.PackingId) && docItem.Product != null)
                    {
                        docItem.PackingId = docItem.Product.BasePackingId;
                    }

                    // In this path the pre-hook runs after the values are read, just before the
                    // checks.
                    if (processor != null)
                        processor.OnPreDocItem(document);

                    // проверки на вшивость строки
                    CheckDocumentItem(document, docItem, row);
                    document.DeclaredItems.Add(docItem);

                    if (processor != null && !processor.OnPostDocItem(docType, docItem))
                        document.DeclaredItems.Remove(docItem);
                }
            }

            // Both workbooks are closed before the final hook, which receives the complete
            // document.
            workbook.Close();

            if (templateWorkbook != null)
            {
                // Закрываем открытый файл, который используется как шаблон
                templateWorkbook.Close();
            }

            if (processor != null)
                processor.OnPostImport(docType, document);

            return document;
        }

        /// <summary>
        /// Write-only. ExportDocument sets it on the chosen converter from a COM-based storage
        /// provider.
        /// </summary>
        private StorageConnector _connector;
        public StorageConnector Connector
        {
            set
            {
                _connector = value;
            }
        }



        /// <summary>
        /// Этот метод может быть переобределен наследниками для создания нестандартной формы документа. 
        /// </summary>
        protected virtual IXlsDocumentConverter GetDocumentConverter(Document doc)
        {
            // Looks for a C# converter source next to the download templates. The extension loses
            // its first character, so for type 'Invoice' and '.xlsx' the file is
            // 'InvoicexlsxConverter.cs'; failing that, the generic Document or Документ converter
            // file is tried. Null means there is no custom converter.
            string ext = GetExtension();
            ext = ext.Substring( 1 );
            var formXlsConv = string.Format("{0}{1}Converter.cs", doc.DocumentTypeName, ext);
            var converterPath = Path.Combine(DownloadTemplatesFolder, formXlsConv);
            if (File.Exists(converterPath))
            {
                return GetDocumentConverter(converterPath);
            }
            else
            {
                converterPath = ExchangeHelper.FileSwitcher(DownloadTemplatesFolder, string.Format("Document{0}Converter.cs", ext), string.Format("Документ{0}Converter.cs", ext));
                if (File.Exists(converterPath))
                {
                    return GetDocumentConverter(converterPath);
                }
            }
            return null;
        }

        /// <summary>
        /// Выгрузка документа в зависимости от шаблона документа.
        /// </summary>
        /// <param name="doc">документ</param>
        public override void ExportDocument( Document doc )
        {
            // Exports with a custom converter compiled for the document type when one exists, and
            // otherwise with this instance. Failures are logged and rethrown.
            try
            {
                IXlsDocumentConverter converter;
                // A converter that was built successfully is cached and reused for its type name.
                // When none is found, this instance is used and nothing is cached, so the lookup
                // runs again on the next export of that type.
                if( !_dictDocConverters.TryGetValue( doc.DocumentTypeName, out converter ) )
                {
                    converter = GetDocumentConverter(doc);

                    if (converter == null)
                        converter = this;
                    else
                        _dictDocConverters.Add(doc.DocumentTypeName, converter);
                }

				// Only a COM-based storage provider supplies a connector; otherwise the
				// converter's Connector is left as it was.
				if (this.storageAccessProvider != null)
				{
					var provider = this.storageAccessProvider as ComBasedStorageAccessProvider;

					if (provider != null)
						converter.Connector = provider.Connector;
				}

                converter.ConvertDocument(this.downloadFolder, this.DownloadTemplatesFolder, doc);

            }
            catch( Exception e )
            {
                Alnotor.Log.Write( "ExcelConverter::ExportDocument failed", e );
                throw e;
            }
        }

        /// <summary>
        /// Goes through the IXlsDocumentConverter ConvertObject method; failures are logged and
        /// rethrown.
        /// </summary>
        public override void ExportObject(object doc, string fileName)
        {
            try
            {
                ((IXlsDocumentConverter)this).ConvertObject(this.downloadFolder, this.DownloadTemplatesFolder, doc, fileName);

            }
            catch (Exception e)
            {
                Alnotor.Log.Write("ExcelConverter::ExportDocument failed", e);
                throw e;
            }
        }

        /// <summary>
        /// Returns the text of column 0, where the fill markers and collection templates live, or
        /// null when the row, the cell or the string value is missing. The text is not trimmed
        /// here.
        /// </summary>
        private string GetValue(IRow row)
        {
            if (row == null)
            {
                return null;
            }

            ICell cell = row.GetCell(0);

            if (cell == null)
            {
                return null;
            }

            if (cell.CellType != CellType.String)
            {
                return null;
            }

            if (String.IsNullOrEmpty(cell.StringCellValue))
            {
                return null;
            }

            return cell.StringCellValue;
        }


        /// <summary>
        /// Splits the items named by a '{Name:size}' template into chunks of that size; for
        /// example, seven items with '{Items:3}' give chunks of 3, 3 and 1. Without a colon, or
        /// without an enumerable value, the list is empty; a size that does not parse means one
        /// chunk for everything.
        /// </summary>
        private List<ArrayList> GetTemplate(string strTemplate)
        {
            List<ArrayList> list = new List<ArrayList>();
            strTemplate = strTemplate.Trim();

            int nIndex = strTemplate.IndexOf(':');
            if (nIndex == -1)
            {
                return list;
            }

            int nCount;
            if (!Int32.TryParse(strTemplate.Substring(nIndex + 1, strTemplate.Length - nIndex - 2), out nCount))
            {
                nCount = Int32.MaxValue;
            }

            strTemplate = strTemplate.Substring(0, nIndex) + "}";

            IEnumerable items = Session.ActiveSession.FindTemplateValue(strTemplate) as IEnumerable;
            if (items == null)
            {
                return list;
            }

            int z = 0;
            ArrayList arrayList = null;
            foreach (var item in items)
            {
                if (z++ % nCount == 0)
                {
                    arrayList = new ArrayList();
                    list.Add(arrayList);
                }

                arrayList.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Returns null: no separate document template is loaded for this converter.
        /// </summary>
        protected override DocumentTemplateInfo LoadDocTemplate(string filename, string defaultSectionName = "DeclaredItems")
        {
            // В протоколах реализую не обязательно
            return null;
        }

        /// <summary>
        /// Replaces every non-empty string cell of the row with the result of evaluating it through
        /// the session, so placeholders become values. The cell type follows the result: DateTime,
        /// bool, double or decimal set typed values, and everything else is written as text.
        /// </summary>
        private void ProcessRow(IRow row)
        {
            if (row == null)
            {
                return;
            }

            for (int nCell = row.FirstCellNum; nCell < row.LastCellNum; nCell++)
            {
                ICell cell = row.GetCell(nCell);
                if (cell == null)
                    continue;
                if (cell.CellType == CellType.String &&
                    !String.IsNullOrEmpty(cell.StringCellValue))
                {
                    object obj = Session.ActiveSession.ProcessTemplate( cell.StringCellValue );
                    if( obj is DateTime )
                    {
                        DateTime dateTime = Convert.ToDateTime( obj );
                        cell.SetCellValue( dateTime );
                    }
                    else if( obj is bool )
                    {
                        bool bValue = Convert.ToBoolean( obj );
                        cell.SetCellValue( bValue );
                        cell.SetCellType( CellType.Boolean );
                    }
                    else if( obj is double || obj is decimal )
                    {
                        double dValue = Convert.ToDouble( obj );
                        cell.SetCellValue( dValue );
                        cell.SetCellType( CellType.Numeric );
                    }
                    else
                    {
                        string strValue = Convert.ToString( obj );

                        //Excel после 2012 года (хранит файлы типа *.xlsx и *.xlsm) некоректно
                        //обрабатывает формат unicode '\x1d' заменяя его на '_x001d_'.
                        
                        if (isXlsxConverter && strValue != null && strValue.IndexOf('\x1d') > -1)
                        {
                            strValue = strValue.Replace("\x1d", "_x001D_");
                        }
                        cell.SetCellValue( strValue );
                    }
                }
            }
        }

        /// <summary>
        /// Сдвинуть формулу для интервалов в ячейках (:)
        /// Пример: =СУММ(A36:A49)
        /// </summary>
        /// <param name="sheet">Лист</param>
        /// <param name="nIndex">Индекс строки</param>
        /// <param name="nCount">Количество</param>
        private void AdjustCells(ISheet sheet, int nIndex, int nCount)
        {
            // Formulas are rewritten before row breaks are moved, both for the same insertion
            // point and row count.
            AdjustFormulas(sheet, nIndex, nCount);
            AdjustRowBreaks(sheet, nIndex, nCount);
        }

        /// <summary>
        /// Адаптирование формул под гибкие размеры объеденных областей.
        /// </summary>
        private void ExpandFormulasToMergedRegions(ISheet sheet)
        {
            // Widens range references in the sheet's formulas to merged regions. The cells of each
            // range are scanned, and the first one that belongs to a merged region replaces the
            // whole reference with that region, so '=SUM(A5)' with A5 inside merged A5:A7 becomes
            // '=SUM(A5:A7)'. References without a merged cell are written back at the same
            // position.
            for (int nRow = sheet.FirstRowNum; nRow <= sheet.LastRowNum; nRow++)
            {
                IRow row = sheet.GetRow(nRow);
                if (row == null)
                    continue;

                for (int nCell = row.FirstCellNum; nCell < row.LastCellNum; nCell++)
                {
                    ICell cell = row.GetCell(nCell);
                    if (cell == null)
                        continue;

                    if (cell.CellType == CellType.Formula)
                    {
                        StringBuilder formulaConstructor = new StringBuilder();
                        // The formula is split into tokens and rebuilt: function starts get their
                        // name and an opening bracket, stops get a closing bracket, ranges are
                        // reformatted, and all other tokens are copied as they are.
                        foreach (var ft in new ExcelFormula("=" + cell.CellFormula))
                        {
                            switch (ft.Subtype)
                            {
                                case ExcelFormulaTokenSubtype.Start:
                                    formulaConstructor.Append(ft.Value);
                                    formulaConstructor.Append('(');
                                    break;
                                case ExcelFormulaTokenSubtype.Stop:
                                    formulaConstructor.Append(')');
                                    break;
                                case ExcelFormulaTokenSubtype.Range:
                                    CellRangeAddress originAddr ;
                                    
                                    if(ft.Value.Contains(":"))
                                    {
                                        AreaReference refAddr = new AreaReference(ft.Value);
                                        originAddr = new CellRangeAddress( refAddr.FirstCell.Row, refAddr.LastCell.Row, refAddr.FirstCell.Col, refAddr.LastCell.Col );
                                    }
                                    else
                                    {
                                        CellReference refAddr = new CellReference(ft.Value);
                                        originAddr = new CellRangeAddress(refAddr.Row, refAddr.Row, refAddr.Col, refAddr.Col );
                                    }

                                    bool isExpanded = false;

                                    for (int refNRow = originAddr.FirstRow; refNRow < originAddr.LastRow + 1; refNRow++)
                                    {
                                        IRow refRow = sheet.GetRow(refNRow);

                                        if (refRow != null)
                                        {
                                            for  (int refNCell = originAddr.FirstColumn ; refNCell < originAddr.LastColumn + 1 ; refNCell++)
                                            {
                                                ICell refCell = refRow.GetCell(refNCell);

                                                if (refCell != null)
                                                {
                                                    bool isInRange;

                                                    // A cell whose merged state cannot be read is
                                                    // treated as not merged.
                                                    try
                                                    {
                                                        if (!refCell.IsMergedCell)
                                                            continue;
                                                    }
                                                    catch (Exception)
                                                    {
                                                        continue; //Если это не объединенная область, занимать на это ресурсы.
                                                    }
                                                    
                                                    // The first merged region that contains the cell
                                                    // wins, and the scan of the range stops there.
                                                    for (int i = 0; i < sheet.NumMergedRegions; i++)
                                                    {
                                                        CellRangeAddress mergedRegion = sheet.GetMergedRegion(i);

                                                        if (mergedRegion != null)
                                                        {
                                                            isInRange = mergedRegion.IsInRange(refCell.RowIndex, refCell.ColumnIndex);
                                                            if (isInRange)
                                                            {
                                                                originAddr = mergedRegion;
                                                                isExpanded = true;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    if (isExpanded)
                                                        break;
                                                }
                                            }
                                            
                                            if (isExpanded)
                                                break;
                                        }
                                    }

                                    formulaConstructor.Append(originAddr.FormatAsString());

                                    break;
                                default:
                                    formulaConstructor.Append(ft.Value);
                                    break;
                            }
                        }

                        cell.SetCellFormula(formulaConstructor.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Сдвинуть формулу для области в целом
        /// Пример: =MMULT(B33:B35, B36:D36)
        /// </summary>
        private void AdjustFormulas(ISheet sheet, int nIndex, int nCount)
        {
            // Rewrites range references in formulas at or below nIndex after nCount rows were
            // inserted there. Each range is first moved one column to the left. If it touches a
            // merged region, or covers the formula's own column in some row from nIndex up to the
            // formula row, it is stretched: its first row moves up by nCount, and its columns move
            // one further left from the range as it stands at that point.
            for (int nRow = nIndex; nRow <= sheet.LastRowNum; nRow++)
            {
                IRow row = sheet.GetRow(nRow);
                if (row == null)
                    continue;
                for (int nCell = row.FirstCellNum; nCell < row.LastCellNum; nCell++)
                {
                    ICell cell = row.GetCell(nCell);
                    if (cell == null)
                        continue;
                    if (cell.CellType == CellType.Formula)
                    {
                        StringBuilder formulaConstructor = new StringBuilder();
                        foreach (ExcelFormulaToken ft in new ExcelFormula("=" + cell.CellFormula))
                        {
                            switch (ft.Subtype)
                            {
                                case ExcelFormulaTokenSubtype.Start:
                                    formulaConstructor.Append(ft.Value).Append('(');
                                    break;
                                case ExcelFormulaTokenSubtype.Stop:
                                    formulaConstructor.Append(')');
                                    break;
                                case ExcelFormulaTokenSubtype.Range:

                                    CellRangeAddress originAddr;

                                    if (ft.Value.Contains(":"))
                                    {
                                        AreaReference refAddr = new AreaReference(ft.Value);
                                        // Columns are taken one to the left of the reference, so
                                        // column C (index 2) is looked at as index 1.
                                        originAddr = new CellRangeAddress(refAddr.FirstCell.Row, refAddr.LastCell.Row, refAddr.FirstCell.Col - 1, refAddr.LastCell.Col - 1 );
                                    }
                                    else
                                    {
                                        CellReference refAddr = new CellReference(ft.Value);
                                        originAddr = new CellRangeAddress(refAddr.Row, refAddr.Row, refAddr.Col - 1, refAddr.Col - 1 );
                                    }

                                    bool isExpanded = false;

                                    for (int refNRow = originAddr.FirstRow; refNRow < originAddr.LastRow + 1; refNRow++)
                                    {
                                        IRow refRow = sheet.GetRow(refNRow);

                                        if (refRow != null)
                                        {
                                            for (int refNCell = originAddr.FirstColumn; refNCell < originAddr.LastColumn + 1; refNCell++)
                                            {
                                                ICell refCell = refRow.GetCell(refNCell);

                                                if (refCell != null)
                                                {
                                                    bool isInRange;

                                                    try
                                                    {
                                                        if (!refCell.IsMergedCell)
                                                            continue;
                                                    }
                                                    catch (Exception)
                                                    {
                                                        continue; //Если это не объединенная область, занимать на это ресурсы.
                                                    }

                                                    for (int i = 0; i < sheet.NumMergedRegions; i++)
                                                    {
                                                        CellRangeAddress mergedRegion = sheet.GetMergedRegion(i);

                                                        if (mergedRegion != null)
                                                        {
                                                            isInRange = mergedRegion.IsInRange(refCell.RowIndex, refCell.ColumnIndex);
                                                            if (isInRange)
                                                            {
                                                                originAddr = mergedRegion;
                                                                isExpanded = true;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    if (isExpanded)
                                                        break;
                                                }
                                            }

                                            if (isExpanded)
                                                break;
                                        }
                                    }


                                    // For example, with nIndex 10, a formula at row 20 and a range
                                    // whose columns include the formula's column in rows 12 to 18,
                                    // row 12 lies in the range, so the range is stretched; with
                                    // nCount 4 its first row becomes 8.
                                    bool isExtended = false;
                                    
                                    for (int curRow = nIndex; curRow < cell.RowIndex; curRow++)
                                    {
                                        if(originAddr.IsInRange(curRow, cell.ColumnIndex))
                                        {
                                            isExtended = true;
                                            break;
                                        }
                                    }

                                    if (isExpanded || isExtended)
                                    {
                                        originAddr = new CellRangeAddress(
                                            originAddr.FirstRow - nCount,
                                            originAddr.LastRow,
                                            originAddr.FirstColumn - 1,
                                            originAddr.LastColumn - 1
                                            );
                                    }

                                    formulaConstructor.Append(originAddr.FormatAsString());

                                    break;
                                default:
                                    formulaConstructor.Append(ft.Value);
                                    break;
                            }
                        }

                        cell.SetCellFormula(formulaConstructor.ToString());
                    }
                }
            }
        }

        //! Приводит абсолютные ссылки формул в ячейках к относительным, для этого нужно
        //! получить индекс текущей строки
        private static IRow ToAbsolute(IRow row, int nRow)
        {
            // Turns every string cell holding relative 'R[..]C[..]' text back into a real formula
            // computed for row nRow and the cell's own column.
            if (row == null)
            {
                return row;
            }

            for (int nCell = row.FirstCellNum; nCell < row.LastCellNum; nCell++)
            {
                ICell cell = row.GetCell(nCell);
                if (cell == null)
                    continue;

                if (cell.CellType == CellType.String)
                {
                    if (cell.StringCellValue.Contains("R[") || cell.StringCellValue.Contains("C["))
                    {
                        var formula = ToAbsolute(nRow, cell.ColumnIndex, cell.StringCellValue);
                        cell.SetCellType(CellType.Formula);
                        cell.SetCellFormula(formula);
                    }
                }
            }

            return row;
        }

        //! Приводит абсолютные ссылки формул в ячейках к относительным, для этого нужно
        //! получить индекс текущей строки
        private static string ToAbsolute(int nRowIndex, int nColumnIndex, string strFormula, int offset = 0)
        {
            // Parses references written as 'R[a]C[b]:R[c]C[d]' or 'R[a]C[b]' and adds the offsets
            // to the given row and column. offset is subtracted from the first row only, so the
            // range grows upward: 'R[-2]C[0]:R[-1]C[0]' at row index 10, column 3 with offset 4
            // gives rows 4 to 9 in column 3, written as D5:D10.
            StringBuilder formulaConstructor = new StringBuilder();

            foreach (ExcelFormulaToken ft in new ExcelFormula("=" + strFormula))
            {
                switch (ft.Subtype)
                {
                    case ExcelFormulaTokenSubtype.Start:
                        formulaConstructor.Append(ft.Value);
                        formulaConstructor.Append('(');
                        break;
                    case ExcelFormulaTokenSubtype.Stop:
                        formulaConstructor.Append(')');
                        break;
                    case ExcelFormulaTokenSubtype.Range:

                        // e.g. input: 'RC[-3]:RC[-1]' to reference: (-3) - ([-1])
                        int nFirstColOffset = 0;
                        int nFirstRowOffset = 0;
                        int nLastColOffset = 0;
                        int nLastRowOffset = 0;

                        if (ft.Value.Contains(":"))
                        {
                            string[] splitRef = ft.Value.Split(':');
                            // Index 2 skips 'R[', the row offset ends at the next ']', and three
                            // more characters skip ']C[' to reach the column offset. A part that
                            // does not parse counts as 0.
                            int index = 2;
                            int endIndex = splitRef[0].IndexOf(']', index);

                            Int32.TryParse(splitRef[0].Substring(index, endIndex - index), out nFirstRowOffset);

                            index = endIndex + 3;
                            endIndex = splitRef[0].IndexOf(']', index);
                            Int32.TryParse(splitRef[0].Substring(index, endIndex - index), out nFirstColOffset);

                            index = 2;
                            endIndex = splitRef[1].IndexOf(']', index);

                            Int32.TryParse(splitRef[1].Substring(index, endIndex - index), out nLastRowOffset);

                            index = endIndex + 3;
                            endIndex = splitRef[1].IndexOf(']', index);
                            Int32.TryParse(splitRef[1].Substring(index, endIndex - index), out nLastColOffset);
                        }
                        else
                        {
                            int index = 2;
                            int endIndex = ft.Value.IndexOf(']', index);

                            Int32.TryParse(ft.Value.Substring(index, endIndex - index), out nFirstRowOffset);

                            index = endIndex + 3;
                            endIndex = ft.Value.IndexOf(']', index);
                            Int32.TryParse(ft.Value.Substring(index, endIndex - index), out nFirstColOffset);

                            nLastColOffset = nFirstColOffset;
                            nLastRowOffset = nFirstRowOffset;
                        }

                        int firstRow = nRowIndex + nFirstRowOffset - offset;
                        int firstCol = nColumnIndex + nFirstColOffset;
                        int lastRow = nRowIndex + nLastRowOffset;
                        int lastCol = nColumnIndex + nLastColOffset;
                        
                        CellRangeAddress cellRangeAddr = new CellRangeAddress(firstRow, lastRow, firstCol, lastCol);
                        
                        formulaConstructor.Append(cellRangeAddr.FormatAsString());


                        break;
                    default:
                        formulaConstructor.Append(ft.Value);
                        break;
                }
            }

            return formulaConstructor.ToString();
        }

        private static IRow ToRelative(IRow row, int nRow)
        {
            // Replaces every formula in the row with relative text measured from nRow, the row the
            // formula came from, and stores it as a string so that it survives being copied.
            if (row == null)
            {
                return row;
            }

            for (int nCell = row.FirstCellNum; nCell < row.LastCellNum; nCell++)
            {
                ICell cell = row.GetCell(nCell);
                if (cell == null)
                    continue;

                if (cell.CellType == CellType.Formula)
                {
                    var formula = ToRelative(nRow, cell.ColumnIndex, cell.CellFormula);
                    cell.SetCellType(CellType.String);
                    cell.SetCellValue(formula);
                }
            }

            return row;
        }

        private static string ToRelative(int nRowIndex, int nColumnIndex, string strFormula)
        {
            // Every reference is written in range form, even for a single cell: A1 seen from row
            // 0, column 0 gives 'R[0]C[0]:R[0]C[0]', and D5:D9 seen from row index 9, column 3
            // gives 'R[-5]C[0]:R[-1]C[0]'. ToAbsolute reads this format back.
            StringBuilder formulaConstructor = new StringBuilder();

            foreach (ExcelFormulaToken ft in new ExcelFormula("=" + strFormula))
            {
                switch (ft.Subtype)
                {
                    case ExcelFormulaTokenSubtype.Start:
                        formulaConstructor.Append(ft.Value);
                        formulaConstructor.Append('(');
                        break;
                    case ExcelFormulaTokenSubtype.Stop:
                        formulaConstructor.Append(')');
                        break;
                    case ExcelFormulaTokenSubtype.Range:

                        CellRangeAddress addr;

                        if (ft.Value.Contains(":"))
                        {
                            AreaReference refAddr = new AreaReference(ft.Value);
                            addr = new CellRangeAddress(refAddr.FirstCell.Row, refAddr.LastCell.Row, refAddr.FirstCell.Col, refAddr.LastCell.Col);
                        }
                        else
                        {
                            CellReference refAddr = new CellReference(ft.Value);
                            addr = new CellRangeAddress(refAddr.Row, refAddr.Row, refAddr.Col, refAddr.Col);
                        }
                        
                        int nFirstRowOffset = addr.FirstRow - nRowIndex;
                        int nFirstColOffset = addr.FirstColumn - nColumnIndex;

                        int nLastRowOffset = addr.LastRow - nRowIndex;
                        int nLastColOffset = addr.LastColumn - nColumnIndex;

                        string converted = String.Format("R[{0}]C[{1}]:R[{2}]C[{3}]", nFirstRowOffset, nFirstColOffset, nLastRowOffset, nLastColOffset);
                        formulaConstructor.Append(converted);

                        break;
                    default:
                        formulaConstructor.Append(ft.Value);
                        break;
                }
            }

            return formulaConstructor.ToString();
        }

        /// <summary>
        /// Заполняет лист в строгом соответствии с шаблоном
        /// </summary>
        /// <param name="doc">Заполняемый объект(документ)</param>
        /// <param name="sheet">Лист</param>
        public void FillWorksheet(object doc, ISheet sheet, string mainName = "Document")
        {
            // Formulas are widened to merged regions before anything is copied, so the copies
            // carry the widened ranges.
            ExpandFormulasToMergedRegions(sheet);
            // The object is registered under mainName so that placeholders in any row can reach
            // it.
            Session.ActiveSession.SetWithoutEvent(mainName, doc);
            List<SheetPage> pages = new List<SheetPage>();

            SheetPage page = null;
            int nIdx = -1;

            // First pass: walk column 0 of every row. Rows without a marker are processed in place
            // unless they belong to a page header or footer. PAGE_BEGIN starts a page, PAGE_END
            // ends it, and any other text is a collection template that starts the footer part. A
            // template with no PAGE_BEGIN before it gets an implicit page whose footer is the
            // single unmarked row that follows.
            State state = State.Default;
            bool isSimple = false;

            //! Данный расчет верен только для первого прохода (учитывая, что величина смещения данного блока будет
            //! равняться количеству строк в шаблоне)  
            for (int nRow = sheet.FirstRowNum; nRow <= sheet.LastRowNum; nRow++)
            {
                IRow row = sheet.GetRow(nRow);

                string value = GetValue(row) ?.Trim();
                if (String.IsNullOrEmpty(value))
                {
                    if (state != State.Default)
                    {
                        if (state == State.Header)
                        {
                            page.AddHeader(row);
                        }
                        else if (state == State.Footer)
                        {
                            page.AddFooter(row);
                            // nIdx counts footer rows since the template row, which gives each
                            // footer row its index for PAGE_END_FINAL_ROW.
                            nIdx++;

                            if (isSimple)
                            {
                                state = State.Default;
                            }
                        }

                        continue;
                    }

                    // A static row is filled right away, since it is not copied later.
                    ProcessRow(row);

                    continue;
                }

                if (value == PAGE_BEGIN_MARKER)
                {
                    page = new SheetPage(sheet.Workbook);
                    pages.Add(page);

                    state = State.Header;
                    page.AddHeader(row);
                    continue;
                }
                else if (value == PAGE_END_MARKER)
                {
                    page.AddFooter(row);

                    state = State.Default;
                    continue;
                }
                else if (page != null && state == State.Footer && value == PAGE_END_FINAL_ROW)
                {
                    // The current footer index is recorded before the row is added, so it is that
                    // row's own index within the footer.
                    page.AddIndexFooterFinalRows(nIdx);
                    page.AddFooter(row);
                    nIdx++;
                    continue;
                }

                if (page == null)
                {
                    page = new SheetPage(sheet.Workbook);
                    pages.Add(page);

                    isSimple = true;
                }

                // From here on, rows become footer rows until PAGE_END, and footer indexes start
                // again at 0.
                state = State.Footer;
                nIdx = 0;

                page.SetTemplate(row, value);
            }

            // nCount1 numbers chunks and nCount2 numbers items, both across all pages of the
            // sheet.
            int nCount1 = 0;
            int nCount2 = 0;

            foreach (SheetPage sheetPage in pages)
            {
				try
				{
                    // nSrcRow is where the next row will be written, starting at the template
                    // row's current index.
                    int nSrcRow = sheetPage.Original.RowIndex;

                    for (int i = 0; i < sheetPage.Collection.Count; i++)
                    {
                        IRow row;
                        ArrayList collection = sheetPage.Collection[i];

                        Session.ActiveSession.SetWithoutEvent(PAGE_NUMBER_SESSION_VARIABLE, nCount1);
                        Session.ActiveSession.SetWithoutEvent(PAGES_COUNT_SESSION_VARIABLE, sheetPage.Collection.Count);
                        Session.ActiveSession.SetWithoutEvent(PAGE_ITEMS_SESSION_VARIABLE, collection);

                        // The first chunk reuses the rows already in the sheet: the header is
                        // filled in place and the first item overwrites the template row.
                        if (i == 0)
                        {
                            foreach (IRow row2 in sheetPage.Original.Header)
                            {
                                ProcessRow(row2);
                            }

                            if (collection.Count > 1)
                            {
                                // Rows from the template row down are pushed down by one less than
                                // the item count, which leaves room for the items while the first
                                // one takes the template row; three items, for example, shift them
                                // by 2.
                                sheet.ShiftRows(nSrcRow, sheet.LastRowNum, collection.Count - 1);
                            }

                            if (collection.Count >= 1)
                            {
                                AdjustCells(sheet, nSrcRow, collection.Count - 1);
                            }

                            for (int j = 0; j < collection.Count; j++)
                            {
                                object item = collection[j];

                                Session.ActiveSession.SetWithoutEvent(DOCUMENT_ITEM_SESSION_VARIABLE, item);
                                Session.ActiveSession.SetWithoutEvent(PAGE_ITEM_NUMBER_SESSION_VARIABLE, j + 1);
                                Session.ActiveSession.SetWithoutEvent(DOCUMENT_ITEM_NUMBER_SESSION_VARIABLE, nCount2 + 1);

                                // Each item row is a fresh copy of the scratch template row; its
                                // relative formula text is rebuilt for the target row, and then
                                // its placeholders are filled from the current Item.
                                row = sheetPage.CopyRow(sheetPage.Copy.Row, sheet, nSrcRow);
                                ProcessFormulas(row, row.RowNum);
                                ProcessRow(row);

								nSrcRow++;
                                nCount2++;
                            }

                            // When the footer would run past the end of the sheet, the last row of
                            // the sheet is moved down by the footer length.
                            if (nSrcRow + sheetPage.FooterLength > sheet.LastRowNum && sheetPage.FooterLength != 0)
                            {
                                sheet.ShiftRows(sheet.LastRowNum, sheet.LastRowNum + sheetPage.FooterLength, sheetPage.FooterLength);
                            }

                            int nDstRow = nSrcRow;

                            for (int j = 0; j < sheetPage.FooterLength; j++)
                            {
                                // Footer rows marked as final-only are skipped except after the
                                // last chunk.
                                if ((i != sheetPage.Collection.Count - 1) && sheetPage.IndexFooterFinalRows.Contains(j))
                                    continue;
                                row = sheetPage.CopyRow(sheetPage.Copy.Footer[j], sheet, nDstRow);
                                // Footer formulas are rebuilt with an offset of one less than the
                                // item count, so a total written as 'R[-1]C[0]:R[-1]C[0]' under
                                // three items covers all three item rows.
                                ProcessFormulas(row, nDstRow, (collection.Count - 1));
                                ProcessRow(row);
                                nDstRow++;
                            }

                            AdjustCells(sheet, nSrcRow, nDstRow - nSrcRow);

                            // Final-only rows that were skipped are not counted when advancing.
                            if ((i != sheetPage.Collection.Count - 1))
                            {
                                nSrcRow += sheetPage.FooterLength - sheetPage.IndexFooterFinalRows.Count;
                            }
                            else
                            {
                                nSrcRow += sheetPage.FooterLength;
                            }

                        }
                        else
                        {
                            // Later chunks insert a new header, item rows and a footer below the
                            // previous chunk, pushing any remaining rows down first.
                            if (sheet.LastRowNum >= nSrcRow)
                            {
                                int nHeaderLength = sheetPage.HeaderLength;
                                if (nHeaderLength != 0)
                                {
                                    sheet.ShiftRows(nSrcRow, sheet.LastRowNum, nHeaderLength);
                                }
                                AdjustCells(sheet, nSrcRow, nHeaderLength);
                            }


                            foreach (IRow row2 in sheetPage.Copy.Header)
                            {
                                // Header copies keep their row heights and get their formulas
                                // rebuilt for the new row.
                                row = sheetPage.CopyRow(row2, sheet, nSrcRow, true);
                                ProcessFormulas(row, nSrcRow);
                                ProcessRow(row);
                                nSrcRow++;
                            }

                            if (sheet.LastRowNum >= nSrcRow)
                            {
                                // Room is made for the footer plus one row before the items are
                                // shifted in; the final-only rows are left out of that room except
                                // for the last chunk.
                                int shift = 0;
                                if ((i != sheetPage.Collection.Count - 1))
                                {
                                    shift = sheetPage.FooterLength + 1 - sheetPage.IndexFooterFinalRows.Count;
                                }
                                else
                                {
                                    shift = sheetPage.FooterLength + 1;
                                }
                                if (shift != 0)
                                {
                                    sheet.ShiftRows(nSrcRow, sheet.LastRowNum, shift);
                                }
                            }

                            if (collection.Count > 1)
                            {
                                sheet.ShiftRows(nSrcRow, sheet.LastRowNum, collection.Count - 1);
                            }

                            if (collection.Count >= 1)
                            {
                                AdjustCells(sheet, nSrcRow, collection.Count - 1);
                            }

                            for (int j = 0; j < collection.Count; j++)
                            {
                                object item = collection[j];

                                Session.ActiveSession.SetWithoutEvent(DOCUMENT_ITEM_SESSION_VARIABLE, item);
                                Session.ActiveSession.SetWithoutEvent(PAGE_ITEM_NUMBER_SESSION_VARIABLE, j + 1);
                                Session.ActiveSession.SetWithoutEvent(DOCUMENT_ITEM_NUMBER_SESSION_VARIABLE, nCount2 + 1);

                                row = sheetPage.CopyRow(sheetPage.Copy.Row, sheet, nSrcRow);
                                ProcessFormulas(row, nSrcRow);
                                ProcessRow(row);

                                nSrcRow++;
                                nCount2++;
                            }


                            {
                                int nDstRow = nSrcRow;

                                for (int j = 0; j < sheetPage.FooterLength; j++)
                                {
                                    if ((i != sheetPage.Collection.Count - 1) && sheetPage.IndexFooterFinalRows.Contains(j))
                                        continue;

                                    row = sheetPage.CopyRow(sheetPage.Copy.Footer[j], sheet, nDstRow);
                                    ProcessFormulas(row, j + nSrcRow, (collection.Count - 1));

                                    ProcessRow(row);

                                    nDstRow++;
                                }

                                AdjustCells(sheet, nSrcRow, nDstRow - nSrcRow);

                                if ((i != sheetPage.Collection.Count - 1))
                                {
                                    nSrcRow += sheetPage.FooterLength - sheetPage.IndexFooterFinalRows.Count;
                                }
                                else
                                {
                                    nSrcRow += sheetPage.FooterLength;
                                }
                                // A row break after the last footer row starts the next chunk on a
                                // new printed page.
                                sheet.SetRowBreak(nSrcRow - 1);
                            }
                        }

                        nCount1++;
                    }

                    continue;
                }
				catch (Exception ex)
				{
					Alnotor.Log.Write( "ExcelConverter::FillWorksheet failed", ex );
					throw ex;
				}
				finally
				{
					// The scratch sheet is removed even if filling failed.
					sheetPage.Dispose();
				}
            }
            // Finally the marker column is deleted, so column 0 text, markers included, does not
            // appear in the output.
            RemoveColumn(sheet, 0);
        }

        /// <summary>
        /// Removes the cell at index when there is one.
        /// </summary>
        private void RemoveCell(IRow row, int index)
        {
            ICell cell = row.GetCell(index);
            if (cell != null)
            {
                row.RemoveCell(cell);
            }
        }

        /// <summary>
        /// Returns the style of the first cell, from column 1 on, that has one; column 0 itself is
        /// not looked at.
        /// </summary>
        private ICellStyle GetCellStyle(IRow row)
        {
            for (int i = 1; i < row.LastCellNum; i++)
            {
                var cell = row.GetCell(i);
                var style = cell == null ? null : cell.CellStyle;
                if (style != null)
                {
                    return style;
                }
            }
            return null;
        }

        /// <summary>
        /// The column-1 style from the last call whose lookup did not throw; it is used when
        /// GetColumnStyle throws.
        /// </summary>
        private ICellStyle lastColumnStyle;
        /// <summary>
        /// Prepares for deleting column 0. Column 0 takes the default style of column 1, or the
        /// first cell style found from column 1 on, and each column takes the width of the one to
        /// its right, so after the cells move left each keeps its width.
        /// </summary>
        private void SetStyleAndWidthColmn(ISheet sheet)
        {
            ICellStyle style = null;

            try
            {
                style = sheet.GetColumnStyle(1);
                lastColumnStyle =  style ;
            }
            catch
            {
                style = lastColumnStyle;
            }

            int lastCellNum = 0;
            for (int i = 0; i <= sheet.LastRowNum; i++)
            {
                IRow row = sheet.GetRow(i);
                if (row != null)
                {
                    if (style == null)
                    {
                        style = GetCellStyle(row);
                    }

                    if (row.LastCellNum > lastCellNum)
                    {
                        lastCellNum = row.LastCellNum;
                    }

                }
            }

            if (style != null)
            {
                sheet.SetDefaultColumnStyle(0, style);
            }

            // Widths are shifted for as many columns as the widest row has cells.
            for (int i = 0; i < lastCellNum; i++)
            {
                sheet.SetColumnWidth(i, sheet.GetColumnWidth(i + 1));
            }
        }

        /// <summary>
        /// Removes all merged regions and returns them moved one column left, to be restored after
        /// the shift. Regions are walked from the last index down, so removing one does not
        /// renumber those still to be visited. A region starting in column 0 is dropped: B2:D2
        /// becomes A2:C2, while A3:C3 is discarded.
        /// </summary>
        private List<CellRangeAddress> GetRangeList(ISheet sheet)
        {

            List<CellRangeAddress> list = new List<CellRangeAddress>();
            for (int i = sheet.NumMergedRegions - 1; i > -1; i--)
            {
                CellRangeAddress range = sheet.GetMergedRegion(i);
                if (range != null)
                {
                    CellRangeAddress range2 = (range.Copy());
                    range2.FirstColumn--;
                    range2.LastColumn--;
                    if (range2.FirstColumn > -1)
                    {
                        list.Add(range2);
                    }
                    sheet.RemoveMergedRegion(i);
                }
            }

            return list;
        }

        /// <summary>
        /// Regions are added back in the order collected, which runs from the last index to the
        /// first.
        /// </summary>
        private void RestoreMergedRegions(ISheet sheet, List<CellRangeAddress> list)
        {
            foreach (CellRangeAddress item in list)
            {
                sheet.AddMergedRegion(item);
            }
        }

        /// <summary>
        /// Deletes column cellIndex by moving every later cell of each row one place left and
        /// removing the last cell that is then duplicated. The style, width and merged-region steps
        /// around the move assume the removed column is 0, and the auto-filter range is corrected
        /// afterwards.
        /// </summary>
        private void RemoveColumn(ISheet sheet, int cellIndex)
        {
            SetStyleAndWidthColmn(sheet);
            var regions = GetRangeList(sheet);

            for (int i = 0; i <= sheet.LastRowNum; i++)
            {
                IRow row = sheet.GetRow(i);
                if (row != null)
                {
                    for (int j = cellIndex; j < row.LastCellNum; j++)
                    {
                        RemoveCell(row, j);

                        row.CopyCell(j + 1, j);
                    }

                    // LastCellNum is -1 for a row without cells, and such a row is left alone.
                    if (row.LastCellNum >= 0)
                    {
                        RemoveCell(row, row.LastCellNum);
                    }
                }
            }

            RestoreMergedRegions(sheet, regions);

            MovingAutoFilterRange(sheet, cellIndex);
        }

        /// <summary>
        /// Moves an existing auto-filter after a column is deleted. The filter is read by
        /// reflection from the sheet's private 'worksheet' field, expected to hold an XLSX
        /// CT_Worksheet. Any failure, including a sheet without that field, is logged and the
        /// filter stays as it was.
        /// </summary>
        private void MovingAutoFilterRange(ISheet sheet, int deletedColumn)
        {
            try
            {
                var worksheet = sheet.GetType().GetField("worksheet", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sheet) as NPOI.OpenXmlFormats.Spreadsheet.CT_Worksheet;
                var autoFilter = worksheet.autoFilter;
                if (autoFilter == null)
                    return;

                var allRangeStr = new CellRangeAddress(0, sheet.LastRowNum, 0, sheet.GetRow(0).LastCellNum - 1).FormatAsString();
                var filterRangeStr = autoFilter?.@ref;
                if (filterRangeStr == null)
                    return;
                // A filter that already spans the whole used range, from A1 to the last row and
                // the first row's last cell, is left alone.
                if (filterRangeStr == allRangeStr)
                    return;

                List<int> cols;
                var list = new List<string>();
                list.Add(filterRangeStr.Split(':')[0]);
                list.Add(filterRangeStr.Split(':')[1]);
                // The column of each end of the filter reference is parsed separately.
                cols = list.Select(x => CellRangeAddress.ValueOf(x).FirstColumn).ToList();

                if (deletedColumn > cols[1])
                    return;

                // A deletion left of the filter moves both ends left, and a deletion inside it
                // shrinks the right end. The rows are reset to run from 0 to the last row; for a
                // filter B1:E20 with column 0 deleted, the new filter spans columns A to D.
                if (deletedColumn < cols[0])
                    sheet.SetAutoFilter(new CellRangeAddress(0, sheet.LastRowNum, cols[0] - 1, cols[1] - 1));
                else if (deletedColumn >= cols[0] && deletedColumn <= cols[1])
                    sheet.SetAutoFilter(new CellRangeAddress(0, sheet.LastRowNum, cols[0], cols[1] - 1));


            }
            catch (Exception e)
            {
                Log.Write(@"XlsCsvUtil MovingAutoFilterRange ERROR.", e, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Switches formula form in one row: relative 'R[..]C[..]' text becomes a real formula for
        /// row nRow, with offset stretching ranges upward, and a real formula becomes relative
        /// text. Copies of scratch rows hold text, so after CopyRow this call rebuilds their
        /// formulas.
        /// </summary>
        private void ProcessFormulas(IRow row, int nRow, int offset = 0)
        {
            if (row == null)
            {
                return;
            }

            for (int nCell = row.FirstCellNum; nCell < row.LastCellNum; nCell++)
            {
                ICell cell = row.GetCell(nCell);

                if (cell == null)
                    continue;

                switch (cell.CellType)
                {
                    case CellType.String:
                        if ( cell.StringCellValue.Contains( "R[" ) || cell.StringCellValue.Contains( "C[" ) )
                        {
                            string formula = ToAbsolute( nRow, cell.ColumnIndex, cell.StringCellValue, offset );
                            cell.SetCellFormula(formula);
                        }
                        break;
                    case CellType.Formula:
                        {
                            string formula = ToRelative( nRow, cell.ColumnIndex, cell.CellFormula );
                            cell.SetCellType( CellType.String );
                            cell.SetCellValue( formula );
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The base class's section-writing and reading hooks do nothing here; this class exports
        /// through ConvertObject and FillWorksheet.
        /// </summary>
        protected override void WriteSectionHeader(DocumentTemplateSectionInfo section, bool writeHeader = true, bool writeFields = true) { }

        protected override void WriteDocElements(DocumentTemplateSectionInfo section, object value) { }

        protected override void ReadSourceDocument(DocumentType docType, IDocumentImportProcessor docImporter, DocumentTemplateInfo docTemplate, ref Document doc) { }

        /// <summary>
        /// Each new data provider starts with the end-of-source flag cleared.
        /// </summary>
        protected override IDataProvider CreateExchanger()
        {
            endOfSource = false;
            return new NPOIDataProvider(this);
        }

        /// <summary>
        /// Reads the next row from the data provider without an address.
        /// </summary>
        protected override IList GeneralReadNextRow(out int rowIndex, bool readNull = true)
        {
            return ReadValues(null, readNull, out rowIndex);
        }


        private bool endOfSource = false;
        protected override bool EndOfSource { get { return endOfSource; } }

        /// <summary>
        /// Asks the provider for the next row, passing readNull and address, and takes rowIndex
        /// from the provider's last data position. A result that is not a list sets the
        /// end-of-source flag and returns null; without a provider, null is returned and the flag
        /// is not set.
        /// </summary>
        private IList ReadValues(string address, bool readNull, out int rowIndex)
        {
            rowIndex = 0;
            if (mainExchanger == null) return null;
            object result = mainExchanger.RetrieveData(new object[] { readNull, address});
            rowIndex = mainExchanger.LastDataPosition;

            if (result != null && result is IList)
                return (IList)result;
            else
            {
                endOfSource = true;
                return null;
            }
        }

        /// <summary>
        /// Turns a row of cells into plain values. Null cells stay null, so positions still match
        /// columns, and an empty row gives null.
        /// </summary>
        protected override object[] ConvertValues(IList array)
        {
            if (array == null) return null;
            
            List<object> res = new List<object>();
            foreach(var item in array) 
            {
                if (item != null) 
                {
                    res.Add(GetValueFromCell((ICell)item));
                }
                else 
                {
                    res.Add(null);
                }
            }

            if (res.Count <= 0) return null;
            return res.ToArray();
        }
    }
}
