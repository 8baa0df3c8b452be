/*
 * Converts between CSV text and warehouse documents. Reading goes line by line through the
 * CsvDataProvider that CreateExchanger builds. ReadSourceDocument walks those lines and uses '#'
 * lines to switch sections. It turns header lines into field lists and passes parsed data rows to
 * SetDocumentValues, with ParseItems and IsReadedValid as the shared parse and filter steps. The
 * endOfSource flag is the reading state these methods share: it is set once the exchanger yields
 * nothing and cleared by DisposeExchanger or ResetExchanger. Export starts in
 * ConvertDocumentDownload, which picks a template file; ConvertDocumentWithTemplate then fills
 * rows from values that the active session resolves after the document and each item are stored
 * there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using Alnotor.Data;
using Alnotor.DataCollection;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Adds CSV specifics to ConverterBase: line parsing with a configurable separator, an optional
    /// control marker that excludes rows, and quoting or fixed-width padding when rows are written.
    /// </summary>
    public class CsvConverter : ConverterBase
    {
        private const int COUNT_PARTIAL = 100;
        /// <summary>
        /// Used for parsing every incoming line and for joining every written row, so changing it
        /// through Separator affects import and export alike.
        /// </summary>
        private char separator = ';';
        /// <summary>
        /// Characters that force a free-width value into double quotes in WriteDocElements; the
        /// current Separator is checked in addition, so a custom separator is covered even when it
        /// is not in this list.
        /// </summary>
        private char[] dangerousChars = {'"', ',', ';'};
        /// <summary>
        /// Null or empty disables the marker. When set, IsReadedValid rejects rows whose first
        /// field equals it, template export drops such template rows, and
        /// ConvertDocumentWithTemplate appends a trailer row that starts with it.
        /// </summary>
        private string checkLine;
        /// <summary>
        /// Becomes true the first time the exchanger is missing or returns null and stays true
        /// until DisposeExchanger or ResetExchanger clears it; ReadSourceDocument loops until it is
        /// set.
        /// </summary>
        private bool endOfSource = false;

        /// <summary>
        /// No CSV state is set up here; separator, check line and end flag keep their field initial
        /// values until changed.
        /// </summary>
        public CsvConverter(IStorageAccessProvider exchangeProvider)
            : base(exchangeProvider)
        {
        }

        public static string Version
        {
            get { return "1.9.1.3"; }
        }

        /// <summary>
        /// Also feeds the template lookups, which build the generic template names by appending
        /// this extension.
        /// </summary>
        public override string GetExtension()
        {
            return ".csv";
        }

        /// <summary>
        /// Контрольная строка: строки, начинающиеся с этого значения, не считаются данными.
        /// </summary>
        public string CheckLine
        {
            get { return checkLine; }
            set { checkLine = value; }
        }

        /// <summary>
        /// Разделитель полей в строке.
        /// </summary>
        public char Separator
        {
            get { return separator; }
            set { separator = value; }
        }

        /// <summary>
        /// Метод CreateExchanger по умолчанию должен создавать экземпляр CsvDataProvider.
        /// </summary>
        /// <returns>Экземпляр CsvDataProvider</returns>
        protected override IDataProvider CreateExchanger()
        {
            // The provider gets the converter's encoding so that imported lines are decoded the
            // same way the template readers and output writers in this class encode text.
            CsvDataProvider res = new CsvDataProvider();
            res.Encoding = GetEncoding();
            return res;
        }

        /// <summary>
        /// Reads one raw line and returns it as a list of field values for the named table. A table
        /// processor registered under the table name gets the first try, and its list is returned
        /// only when ParseRow reports success. Otherwise the line is parsed as CSV.
        /// </summary>
        protected override IList ReadNextRowForTable(DocumentTableInfo tableInfo, string[] schema, bool readNull = true)
        {
            var rawData = (string) ReadNextExchangerRawData(readNull);

            ArrayList rawArray = null;
            if (TableProcessors.ContainsKey(tableInfo.Name))
            {
                var tableProcessor = TableProcessors[tableInfo.Name];

                IList parsed;
                // A registered but null processor, or one whose ParseRow returns false, falls
                // through to the generic CSV parse below.
                if (tableProcessor != null && tableProcessor.ParseRow(rawData, tableInfo, schema, out parsed))
                    return parsed;
            }

            // For a one-column schema the third argument is true, so a line that fails to parse
            // comes back whole instead of being reported through IncorrectRowBehavior.
            rawArray = ParseItems(rawData, 0, schema != null && schema.Length == 1);

            // A single-column table takes the raw line as its one value whenever parsing fails or
            // yields several fields. For example, schema ["Name"] and line "a;b" parse to two
            // items, so the result becomes ["a;b"].
            if (schema != null && schema.Length == 1 && (rawArray == null || rawArray.Count > 1))
                rawArray = new ArrayList(){rawData};

            return rawArray;
        }

        /// <summary>
        /// Row positions are not tracked by this converter, so rowIndex is always -1 and the next
        /// raw line is parsed with the default arguments of ParseItems.
        /// </summary>
        protected override IList GeneralReadNextRow(out int rowIndex, bool readNull = true)
        {
            rowIndex = -1;
            return ParseItems((string)ReadNextExchangerRawData(readNull));
        }

        /// <summary>
        /// Splits a line with the current Separator; fieldsCount is passed straight through to
        /// CsvParser.ParseLine. A null or empty result for non-empty input counts as a parse error.
        /// In that case the whole string is returned when returnWholeStringIfError is set, or else
        /// IncorrectRowBehavior decides what happens. In every case that does not throw, the
        /// parser's own null or empty list is returned.
        /// </summary>
        private ArrayList ParseItems(string strValue, int fieldsCount = 0, bool returnWholeStringIfError = false)
        {
            ArrayList list = CsvParser.ParseLine(strValue, Separator, fieldsCount);

            if (list == null || list.Count == 0)
            {
                // An empty or null input with no parsed fields is not treated as an error and
                // returns the parser result without any report.
                if (!string.IsNullOrEmpty(strValue))
                {
                    if (returnWholeStringIfError)
                        return new ArrayList(){strValue};

                    string message = String.Format(MultiLang.TR.Translate("AcIdcg-198", "\"Error parsing string'{0}'"), strValue);

                    // Only error and warn have effects here: error throws with the offending text,
                    // warn sets WereWarnings and logs, and any other setting silently returns the
                    // empty result.
                    switch (IncorrectRowBehavior)
                    {
                        case IncorrectRowBehaviorEnum.error:
                            throw new Exception(message);
                        case IncorrectRowBehaviorEnum.warn:
                            WereWarnings = true;
                            Log.Write(message, Log.LogType.tlWarning);
                            break;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the next raw line from the main exchanger. A missing exchanger or a null result
        /// both mark the end of the source, and the caller still receives that final null, so
        /// callers must tolerate one null read.
        /// </summary>
        protected override object ReadNextExchangerRawData(bool readNull = true)
        {
            if (mainExchanger != null)
            {
                object res = mainExchanger.RetrieveData(readNull);
                if (res != null)
                    return res;
            }
            endOfSource = true;
            return null;
        }

        /// <summary>
        /// Освобождает источник данных.
        /// </summary>
        protected override void DisposeExchanger()
        {
            // The flag is cleared before base disposal so that a later exchanger starts with the
            // reading loop enabled.
            endOfSource = false;
            base.DisposeExchanger();
        }

        /// <summary>
        /// Сбрасывает состояние чтения.
        /// </summary>
        /// <returns>True - удачная перезагрузка</returns>
        protected override bool ResetExchanger()
        {
            // Clearing the flag is what lets ReadSourceDocument run again over the restarted
            // source; the base result is passed on unchanged.
            endOfSource = false;
            return base.ResetExchanger();
        }

        protected override bool EndOfSource
        {
            get { return endOfSource; }
        }

        /// <summary>
        /// Adds the control-marker rule on top of the base check. A row already accepted by the
        /// base is rejected when CheckLine is set and the row's first value equals it exactly. For
        /// example, CheckLine "END" rejects ["END", "12"] but keeps ["end", "12"].
        /// </summary>
        protected override bool IsReadedValid(IList array)
        {
            bool result = base.IsReadedValid(array);

            if (!string.IsNullOrEmpty(CheckLine))
            {
                if (result)
                {
                    // A first value that is not a string gives null here and so never matches the
                    // marker.
                    string s0 = array[0] as string;
                    if (!string.IsNullOrEmpty(s0) && s0 == CheckLine)
                        result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Delegates to the base conversion without change.
        /// </summary>
        protected override object[] ConvertValues(IList array)
        {
            return base.ConvertValues(array);
        }

        /// <summary>
        /// Imports the whole source into doc. It runs in one of two modes. In template mode the
        /// template already has sections, and '#' lines select among them. In discovery mode
        /// sections are created from '#name' lines, and the first data line after each header lists
        /// the field names. Lines are read until EndOfSource is set.
        /// </summary>
        protected override void ReadSourceDocument(DocumentType docType, IDocumentImportProcessor docImporter, DocumentTemplateInfo docTemplate, ref Document doc)
        {
            DocumentTemplateSectionInfo currentSection = null;
            int currentItemNumber = -1;
            bool createSections = false;
            bool createdImplicitSection = false;
            bool skipSection = false;
            // With predefined sections the read starts in section 0 (template mode). Otherwise
            // currentSection stays null and currentItemNumber -1 until a header or headerless data
            // creates one.
            if (docTemplate != null && docTemplate.Sections.Count > 0)
            {
                currentSection = docTemplate.Sections[0];
                currentItemNumber = 0;
                createSections = true;
            }
            string readed = null;
      
            int itemsDone = 0;
            // Counts every raw read, including the extra header line consumed below and the final
            // null, and is used only in the error message for a failed row.
            int lineNumber = 0;

            while (!EndOfSource)
            {
                readed = (string)ReadNextExchangerRawData();
                lineNumber++;
                // Empty lines and the final null are skipped without advancing itemsDone.
                if (!string.IsNullOrEmpty(readed))
                {
                    if (readed.StartsWith("#"))
                    {
                        // Every '#' line ends skipping, so a section skipped for an unknown name
                        // resumes at the next marker.
                        skipSection = false;
                        // A bare '#' closes the current table. In template mode it selects the
                        // section at currentItemNumber and then advances the index; once an
                        // implicit DeclaredItems section exists, the current section is kept.
                        if (readed.Length == 1)
                        {
                            if (currentItemNumber >= 0 && !createdImplicitSection)
                                currentSection = docTemplate.Sections[currentItemNumber++];
                            //конец текущей таблицы (всё-равно)
                        }
                        else
                        {
                            if (!createSections)
                            {
                                string name = readed.Substring(1);
                                // Surrounding braces are removed, so "#{Document}" and "#Document"
                                // both yield "Document".
                                name = name.TrimStart('{').TrimEnd('}');
                                // Case-insensitive: the three built-in names are always accepted,
                                // and any other name must match a table of the document type,
                                // otherwise its lines up to the next '#' are ignored.
                                if (name.ToLower() != "document" &&
                                    name.ToLower() != "declareditems" &&
                                    name.ToLower() != "currentitems" &&
                                    docType.Tables.FindByName(name) == null)
                                {
                                    // Если такой секции нет в докт-тайп, то пропускаем её.
                                    skipSection = true;
                                    itemsDone++;
                                    continue;
                                }

                                // The new section has no items yet, so the next data line is read
                                // as its field names. It is also appended to docTemplate.Sections
                                // so that index-based lookups see it.
                                DocumentTemplateSectionInfo implicitSection = new DocumentTemplateSectionInfo(name);
                                implicitSection.OriginalNameValue = name;
                                docTemplate.Sections.Add(implicitSection);
                                currentSection = implicitSection;
                                currentItemNumber++;
                            }
                            else
                            {
                                string sect =  readed.Substring(1).TrimStart('{').TrimEnd('}');
                                // A header naming a known template section selects that section.
                                // An unknown name falls back to the section at the running index,
                                // so the file's section order must then follow the template's.
                                DocumentTemplateSectionInfo documentTemplateSectionInfo = docTemplate.Sections[sect];
                                if (documentTemplateSectionInfo != null)
                                {
                                    currentSection = documentTemplateSectionInfo;
                                    currentItemNumber++;
                                }
                                else
                                {
                                    currentSection = docTemplate.Sections[currentItemNumber];
                                    currentItemNumber++;
                                }
                            }
                            //начало следующей таблицы
                            if (createSections && NotReadFirstString)
                            {
                                ReadNextExchangerRawData();
                                lineNumber++;
                                //для второй строки с именами столбцов
                            }
                        }
                    }
                    else
                    {
                        if (skipSection)
                            continue;
                        // Data arriving before any header in discovery mode defines the fields of
                        // a DeclaredItems section from this very line. That section is not added
                        // to docTemplate, and the flag stops later bare '#' lines from switching
                        // away from it.
                        if (currentSection == null)
                        {
                            //данные без имен, создаем фиктивную таблицу
                            DocumentTemplateSectionInfo implicitSection = new DocumentTemplateSectionInfo("DeclaredItems");
                            FillDocumentTemplateItemInfo(implicitSection, readed);
                            currentSection = implicitSection;
                            createdImplicitSection = true;
                            continue;
                        }
                        else
                        {
                            // itemsDone is still 0 only if no non-empty line has been processed
                            // yet, so in template mode a file that starts directly with a
                            // column-name row has that row skipped; later rows are not affected.
                            if (createSections && NotReadFirstString && itemsDone==0)
                            {
                                //второй строки пропускаем
                                itemsDone++;
                                continue;
                            }

                            // A section that already has fields treats the line as data: it is
                            // parsed with the expected field count, filtered by IsReadedValid, and
                            // written into the document.
                            if (currentSection.Items.Count > 0)
                            {
                                //обычные данные с именами
                                ArrayList list = ParseItems(readed, currentSection.Items.Count);
                                if (!IsReadedValid(list))
                                    continue;

                                try
                                {
                                    SetDocumentValues(doc, docType, docImporter, currentSection, list);
                                }
                                catch (Exception exc)
                                {
                                    // Any failure while storing values is rethrown with the line
                                    // count and raw text, keeping the original exception as the
                                    // inner one.
                                    throw new Exception(String.Format(MultiLang.TR.Translate("AcIddA-199", "An error occurred while processing lines of the file No. {0}data:\t\r\n'{1}'. Error: {2}"), lineNumber, readed, exc.Message), exc);
                                }
                            }
                            else if (!createSections)
                            {
                                //Читаем названия полей
                                List<string> names1 = ReadAndFormatFieldsString(readed);
                                // An empty name list adds nothing, so the section stays without
                                // fields and the next line is again read as a header.
                                if (names1 == null || names1.Count == 0)
                                    continue;

                                foreach (string name1 in names1)
                                {
                                    // A blank name in the list stops the whole import with an
                                    // exception rather than creating a nameless field.
                                    if (string.IsNullOrEmpty(name1))
                                        throw new ArgumentException(MultiLang.TR.Translate("AcIcNQ-21", "The field name cannot be empty."));

                                    bool valueReplaced;
                                    // The field is keyed by the current name, while
                                    // OriginalNameValue keeps the spelling from the file;
                                    // WriteSectionHeader writes that spelling back out when there
                                    // is no alias.
                                    string nameString = DocumentNames.TranslateObsoleteName(name1, out valueReplaced);

                                    DocumentTemplateItemInfo item = new DocumentTemplateItemInfo(currentSection, nameString);

                                    item.OriginalNameValue = name1;
                                    currentSection.Items.Add(item);
                                }
                            }
                            else
                            {
                                //Проверяем на равное количество полей в данных и заголовке ДЗ
                                ArrayList array = ParseItems(readed, currentSection.Items.Count);
                                if (!IsReadedValid(array)) continue;

                                //проверяем, что наши данные по количеству полей не меньше предполагаемых по схеме ДЗ
                                DocumentTemplateSectionInfo documentTemplateSectionInfo = docTemplate.Sections[currentItemNumber];
                                if (documentTemplateSectionInfo != null &&  array.Count < documentTemplateSectionInfo.Items.Count)
                                    throw new Exception(String.Format(MultiLang.TR.Translate("AcIddg-200", "The section header: {0} lacks the number of fields"), documentTemplateSectionInfo.Name));
                            }
                        }
                    }
                    // Counts every non-empty line that reaches the end of the branch without a
                    // continue, including '#' lines; the header skip above depends on this count.
                    itemsDone++;
                }
            }
        }

        /// <summary>
        /// Writes the two-line block that ReadSourceDocument expects at a section start: "#" plus
        /// the section's original name, then the field names joined by Separator. An alias wins
        /// over the original name. For example, fields Name with no alias and Qty with alias
        /// "Amount" give "Name;Amount".
        /// </summary>
        protected override void WriteSectionHeader(DocumentTemplateSectionInfo section, bool writeHeader = true, bool writeFields = true)
        {
            if (writeHeader)
                WriteRow("#" + section.OriginalNameValue);
            if (writeFields)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < section.Items.Count; i++)
                {
                    sb.Append(string.IsNullOrEmpty(section.Items[i].Alias) ? section.Items[i].OriginalNameValue : section.Items[i].Alias);
                    if (i < section.Items.Count - 1) sb.Append(Separator);
                }

                WriteRow(sb.ToString());
            }
        }

        /// <summary>
        /// Writes one data row, matching each value to the section field at the same position. Null
        /// converted values become empty text. Fields with ColumnSize 0 are free width and may be
        /// quoted. Positive sizes are padded or cut to exactly that width and never quoted. Other
        /// sizes, and free-width values without special characters, go out as they are.
        /// </summary>
        protected override void WriteDocElements(DocumentTemplateSectionInfo section, object value)
        {
            ArrayList arr = value as ArrayList;
            DocumentTemplateItemInfoCollection fieldList = section.Items;
            if (arr == null)
                throw new Exception(MultiLang.TR.Translate("AcIddw-201", "Data for recording should not be missing"));

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < arr.Count; ++i)
            {
                DocumentTemplateItemInfo fieldInfo = fieldList[i];

                string sVal = Alnotor.DataCollection.Convertion.ToString(arr[i]);
                if (sVal == null)
                    sVal = string.Empty;

                // поле без фиксированной ширины
                if (fieldInfo.ColumnSize == 0)
                {
                    // Quotes are doubled before the quoting test, so a value with a quote still
                    // contains one and is always wrapped; for example He said "hi" becomes "He
                    // said ""hi""".
                    sVal = sVal.Replace("\"", "\"\"");
                }

                if (fieldInfo.ColumnSize == 0 && (sVal.IndexOfAny(dangerousChars) >= 0 || sVal.IndexOf(Separator) >= 0))
                {
                    sb.Append("\"" + sVal + "\"");
                }
                else if (fieldInfo.ColumnSize > 0) // поле фиксированной ширины
                {
                    // Fixed-width example: ColumnSize 5 turns "ab" into "ab" plus three spaces and
                    // cuts "abcdefg" to "abcde", reporting each change through OnProgress.
                    if (sVal.Length < fieldInfo.ColumnSize)
                    {
                        OnProgress(1, string.Format(MultiLang.TR.Translate("Amxtsw-248", "The {0} value {1} field will be padded with spaces, since it does not reach the max. length ({2})"),
                            fieldInfo.Name, sVal, fieldInfo.ColumnSize), false);
                        sVal = sVal.PadRight(fieldInfo.ColumnSize);
                    }
                    else if (sVal.Length > fieldInfo.ColumnSize)
                    {
                        OnProgress(1, string.Format(MultiLang.TR.Translate("AmxttA-249", "The {0} field value {1} will be truncated since it exceeds the max length ({2})"),
                                                                      fieldInfo.Name, sVal, fieldInfo.ColumnSize), false);
                        sVal = sVal.Substring(0, fieldInfo.ColumnSize);
                    }
                    sb.Append(sVal);
                }
                else
                {
                    sb.Append(sVal); 
                }

                // The separator goes only between values, so a row of n values has n-1 separators
                // and no trailing one.
                if (i < arr.Count - 1)
                    sb.Append(Separator);
            }

            WriteRow(sb.ToString());
        }

        /// <summary>
        /// Записать документ с использованием шаблонного файла
        /// </summary>
        /// <param name="doc">Документ</param>
        /// <param name="templateFileName">Путь к файлу шаблона</param>
        private void ConvertDocumentWithTemplate(Document doc, string templateFileName)
        {
            // определяем имя
            string name = (string) doc.Name;
            // A document without a name gets a localized label with the current time. Otherwise
            // invalid path characters and the separators \ : / are replaced with dots, so "A/B:C"
            // becomes "A.B.C".
            if (name == null || name == String.Empty)
            {
                name = String.Format(MultiLang.TR.Translate("AcIcRA-24", " Document  {0}"), DateTime.Now.ToString(MultiLang.TR.Translate("AcIdeA-202", "dd.MM.yyyy HH.mm")));
            }
            else
            {
                var chars = new char[System.IO.Path.InvalidPathChars.Length + 3];
                System.IO.Path.InvalidPathChars.CopyTo(chars, 0);
                chars[System.IO.Path.InvalidPathChars.Length] = '\\';
                chars[System.IO.Path.InvalidPathChars.Length + 1] = ':';
                chars[System.IO.Path.InvalidPathChars.Length + 2] = '/';
                foreach (char c in chars)
                    name = name.Replace(c, '.');
            }

            // запихиваем документ в сессию
            Session.ActiveSession.SetWithoutEvent("Document", doc);

            // пытаемся спарсить
            ArrayList itemsFields = new ArrayList();
            ArrayList headerFields = new ArrayList();
            ArrayList originalFields = new ArrayList();
            ArrayList columnFields = new ArrayList();

            // стрим, чтоб записывать выходной файл
            string docFilename;

            // If the document defines a FileName field, its value names the output instead of the
            // cleaned document name. That value is not cleaned, but CombineInsideFolder refuses
            // any path that leaves downloadFolder.
            if (((Expandable)doc).Fields.FindByFieldName("FileName") != null)
            {
                docFilename = ((Expandable)doc).GetField("FileName") as string;
            }
            else
            {
                docFilename = name;
            }
            using (StreamWriter docWriter = new StreamWriter(CombineInsideFolder(downloadFolder, docFilename + ".csv"), false, GetEncoding()))
            using (StreamReader templateReader = new StreamReader(templateFileName, GetEncoding()))
            {
                // Counts rows since the last '#' header; it is -1 right after a header, so the
                // first following row gets 0 and is the only one that produces output.
                int itemNumber = -1;

                // счетчик строк
                int lineNumberOutput = 0;

                string itemsPath = null;

                bool shouldLaunchOnItems = false;

                // Width of every generated row. It starts at 2 when a control marker is set so the
                // trailer always has room for marker and count, and grows to the widest template
                // row seen so far.
                int columnCount = 1;
                if (checkLine != null && checkLine != "")
                    columnCount = 2;

                // читаем шаблон построчно
                string currentTemplateLine;
                while ((currentTemplateLine = templateReader.ReadLine()) != null)
                {
                // смотрим, что сейчас - заголовок или данные
                // заголовок
                if (currentTemplateLine.TrimStart().StartsWith("#"))
                {
                    // читаем имя таблицы, можно считать, что докшаблон у нас один
                    docWriter.WriteLine(currentTemplateLine);
                    lineNumberOutput += 1;
                    // The braces are kept in itemsPath, so "#{Document.Items}" yields
                    // "{Document.Items}", the form FindTemplateValue takes directly.
                    int leftPos = currentTemplateLine.IndexOf('{');
                    int rightPos = currentTemplateLine.IndexOf('}');
                    if (leftPos != -1 && rightPos > leftPos)
                    {
                        itemsPath = currentTemplateLine.Substring(leftPos, rightPos - leftPos + 1);
                        itemNumber = -1; // сбрасываем счетчик строк данных
                    }
                }
                else // строка с данными
                {
                    ArrayList headerInfo = CsvParser.ParseLine(currentTemplateLine.Trim(), Separator, 0);
                    if (headerInfo == null || headerInfo.Count == 0) // пропускаем пустые строки
                    {
                        docWriter.WriteLine(currentTemplateLine);
                        lineNumberOutput += 1;
                        continue;
                    }

                    // Template rows holding the control marker are not copied; the marker row is
                    // written afresh at the end with the real line count.
                    if (checkLine != null && checkLine != "" && (headerInfo[0] as string) == checkLine)
                        continue; // Пропускаем строки с обозначением блока данных

                    itemNumber += 1;

                    // Width only grows, so rows written after a wide template row are padded to
                    // that width even in narrower blocks.
                    if (headerInfo.Count > columnCount)
                        columnCount = headerInfo.Count;

                        // если содержит элементы, значит это заголовок
                        if (itemNumber == 0)
                        {
                            // спарсили строчку, пихаем ее из заголовка в выходной файл
                            docWriter.WriteLine(currentTemplateLine);
                            lineNumberOutput += 1;

                            // ищем подходит ли данное поле
                            shouldLaunchOnItems = false;
                            // The block is treated as a collection only when its path resolves to
                            // a DocumentItemCollection. A block without any path is also treated
                            // as one, and then FindTemplateValue gets a null path below.
                            if (itemsPath != null)
                            {
                                if (Session.ActiveSession.FindTemplateValue(itemsPath) is DocumentItemCollection)
                                    shouldLaunchOnItems = true;
                            }
                            else
                            {
                                shouldLaunchOnItems = true; // если данные не заданы, то берем все
                            }

                            // Single-record mode: each non-empty header cell is a field name of
                            // the object at itemsPath. Its column index and its name are stored in
                            // parallel lists, and the one literal header alias checked here is
                            // mapped to "Name".
                            if (!shouldLaunchOnItems)
                            {
                                // ичетаем имя столбца из шаблона
                                headerFields.Clear();
                                originalFields.Clear();
                                for (int i = 0; i < headerInfo.Count; ++i)
                                {
                                    string columnName = headerInfo[i] as string;
                                    columnName = columnName.Trim();
                                    if (columnName == "") continue;
                                    if (columnName == "Имя")
                                        columnName = "Name";
                                    headerFields.Add(i);
                                    originalFields.Add(columnName);
                                }
                            }
                            else
                            {
                                //Для Document.Items
                                headerFields.Clear(); // индексы нужных полей
                                columnFields.Clear(); // индексы полей для строки заголовка в выходной файл
                                originalFields.Clear(); // имена полей в файле
                                itemsFields.Clear(); // имена полей в БД

                                // Collection mode: each non-empty header cell gets one entry in
                                // itemsFields, in order. Recognized column names map to fixed item
                                // property paths such as "Product.Name" or "DeclaredQuantity", and
                                // any other name is used as it stands.
                                for (int i = 0; i < headerInfo.Count; ++i)
                                {
                                    string columnName = headerInfo[i] as string;

                                    // Если поле пустое, выбрасываем
                                    columnName = columnName.Trim();
                                    if (columnName == "") continue;

                                    columnFields.Add(columnName);

                                    if (ExchangeHelper.CheckName(DocumentNames.nameColumn, columnName))
                                        itemsFields.Add("Product.Name");
                                    else if (ExchangeHelper.CheckName(DocumentNames.idColumn, columnName))
                                        itemsFields.Add("ProductId");
                                    else if (ExchangeHelper.CheckName(DocumentNames.packingIdColumn, columnName))
                                        itemsFields.Add("PackingId");
                                    else if (ExchangeHelper.CheckName(DocumentNames.firstCellColumn, columnName))
                                        itemsFields.Add("FirstCellId");
                                    else if (ExchangeHelper.CheckName(DocumentNames.secondCellColumn, columnName))
                                        itemsFields.Add("SecondCellId");
                                    else if (ExchangeHelper.CheckName(DocumentNames.ssccColumn, columnName))
                                        itemsFields.Add("SSCC");
                                    else if (ExchangeHelper.CheckName(DocumentNames.barcodesColumn, columnName))
                                        itemsFields.Add("Packing.Barcode");
                                    else if (ExchangeHelper.CheckName(DocumentNames.markingColumn, columnName))
                                        itemsFields.Add("Packing.Marking");
                                    else if (ExchangeHelper.CheckName(DocumentNames.unitColumn, columnName))
                                        itemsFields.Add("Product.UnitId");
                                    else if (ExchangeHelper.CheckName(DocumentNames.declaredColumn, columnName))
                                        itemsFields.Add("DeclaredQuantity");
                                    else if (ExchangeHelper.CheckName(DocumentNames.currentColumn, columnName))
                                        itemsFields.Add("CurrentQuantity");
                                    else
                                    {
                                        headerFields.Add(i);
                                        originalFields.Add(columnName);
                                        itemsFields.Add(columnName);
                                    }
                                }
                            }

                            // если данные
                            if (!shouldLaunchOnItems && itemsPath != null && itemsPath != "")
                            {
                                // собираем строку
                                string[] outputLineArray = new string[columnCount];
                                int colsWritten;
                                for (colsWritten = 0; colsWritten < headerFields.Count; ++colsWritten)
                                {
                                    // нужно содержать имя поля документа
                                    string fieldKey = originalFields[colsWritten] as string;
                                    int readedField = (int)headerFields[colsWritten];
                                    string fieldValue = headerInfo[readedField] as string;

                                    if (fieldValue == null || fieldValue == "")
                                    {
                                        outputLineArray[colsWritten] = "\"\"";
                                        continue;
                                    }

                                    // For itemsPath "{Document}" and field "Number" the lookup
                                    // path is "{Document.Number}".
                                    string fieldPath = "{" + itemsPath.Trim('{', '}') + "." + fieldKey + "}";

                                    object foundedValue = Session.ActiveSession.FindTemplateValue(fieldPath);
                                    // A value the session cannot find becomes a typed zero when
                                    // the document type declares the field as int32, int16, int,
                                    // float, double or decimal; any other missing value is written
                                    // as an empty string.
                                    if (foundedValue == null)
                                    {
                                        DocumentTypeCollection documentTypes = GetDocumentTypes();
                                        if (documentTypes != null)
                                        {
                                            DocumentType type = documentTypes.FindByName(doc.DocumentTypeName);
                                            if (type != null)
                                            {
                                                FieldInfo fieldInfo = type.Fields.FindByFieldName(fieldKey);
                                                if (fieldInfo != null)
                                                {
                                                    if (ExchangeHelper.ToLowerInternal(fieldInfo.FieldType) == "int32" ||
                                                        ExchangeHelper.ToLowerInternal(fieldInfo.FieldType) == "int16" || ExchangeHelper.ToLowerInternal(fieldInfo.FieldType) == "int")
                                                    {
                                                        foundedValue = 0;
                                                    }
                                                    else if (ExchangeHelper.ToLowerInternal(fieldInfo.FieldType) == "float")
                                                    {
                                                        foundedValue = (float)0;
                                                    }
                                                    else if (ExchangeHelper.ToLowerInternal(fieldInfo.FieldType) == "double")
                                                    {
                                                        foundedValue = (double)0;
                                                    }
                                                    else if (ExchangeHelper.ToLowerInternal(fieldInfo.FieldType) == "decimal")
                                                    {
                                                        foundedValue = (decimal)0;
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    if (foundedValue == null)
                                        foundedValue = "";
                                    // Every value is quoted with inner quotes doubled, whether or
                                    // not it contains special characters.
                                    string foundedValueStr = foundedValue.ToString().Replace("\"", "\"\"");
                                    outputLineArray[colsWritten] = "\"" + foundedValueStr + "\"";
                                }

                                // добиваем пустыми значениями
                                for (int colsWrittenTail = colsWritten; colsWrittenTail < outputLineArray.Length; ++colsWrittenTail)
                                    outputLineArray[colsWrittenTail] = "\"\"";

                                // пишем в выходной файл
                                docWriter.WriteLine(string.Join(Separator.ToString(), outputLineArray));
                                lineNumberOutput += 1;
                            }
                            else // данные из коллекции документа
                            {
                                // берем всю коллекцию
                                object items = Session.ActiveSession.FindTemplateValue(itemsPath);
                                IEnumerable itemCollection = items as IEnumerable;

                                if (itemCollection != null)
                                {
                                    // Each item is stored in the session as "Item" before its row
                                    // is built, which lets the "{Item.<field>}" paths below
                                    // resolve against it.
                                    foreach (object dataItem in itemCollection)
                                    {
                                        // каждый элемент коллекции по очереди, и строка для всех своя
                                        Session.ActiveSession.SetWithoutEvent("Item", dataItem);

                                        // собираем строку
                                        string[] outputLineArray = new string[columnCount];
                                        for (int colsWritten = 0; colsWritten < itemsFields.Count; ++colsWritten)
                                        {
                                            // нужно содержать имя поля документа
                                            string fieldKey = itemsFields[colsWritten] as string;
                                            if (fieldKey == null || fieldKey == string.Empty)
                                                continue;
                                            string fieldPath = "{Item." + fieldKey + "}";

                                            object foundedValue = Session.ActiveSession.FindTemplateValue(fieldPath);
                                            // The zero fallback here checks the document type's
                                            // Columns, the item-level fields, unlike the
                                            // single-record branch, which checks Fields.
                                            if (foundedValue == null)
                                            {
                                                DocumentTypeCollection documentTypes = GetDocumentTypes();
                                                if (documentTypes != null)
                                                {
                                                    DocumentType type = documentTypes.FindByName(doc.DocumentTypeName);
                                                    if (type != null)
                                                    {
                                                        FieldInfo fieldInfo = type.Columns.FindByFieldName(fieldKey);
                                                        if (fieldInfo != null)
                                                        {
                                                            if (ExchangeHelper.ToLowerInternal(fieldInfo.FieldType) == "int32" ||
                                                                ExchangeHelper.ToLowerInternal(fieldInfo.FieldType) == "int16" || ExchangeHelper.ToLowerInternal(fieldInfo.FieldType) == "int")
                                                            {
                                                                foundedValue = 0;
                                                            }
                                                            else if (ExchangeHelper.ToLowerInternal(fieldInfo.FieldType) == "float")
                                                            {
                                                                foundedValue = (float) 0;
                                                            }
                                                            else if (ExchangeHelper.ToLowerInternal(fieldInfo.FieldType) == "double")
                                                            {
                                                                foundedValue = (double) 0;
                                                            }
                                                            else if (ExchangeHelper.ToLowerInternal(fieldInfo.FieldType) == "decimal")
                                                            {
                                                                foundedValue = (decimal) 0;
                                                            }
                                                        }
                                                    }
                                                }

                                            }

                                            // A value still missing after the fallback converts to
                                            // an empty string, so the cell becomes "".
                                            string foundedValueStr = Convert.ToString(foundedValue).Replace("\"", "\"\"");
                                            foundedValueStr = "\"" + foundedValueStr + "\"";
                                            outputLineArray[colsWritten] = foundedValueStr;
                                        }

                                        // добиваем пустыми значениями
                                        for (int colsWrittenTail = itemsFields.Count; colsWrittenTail < outputLineArray.Length; ++colsWrittenTail)
                                            outputLineArray[colsWrittenTail] = "\"\"";

                                        // пишем в выходной файл
                                        docWriter.WriteLine(string.Join(Separator.ToString(), outputLineArray));
                                        lineNumberOutput += 1;
                                    }
                                }
                            }
                        }
                    }

                }
                // The trailer row holds the marker and the total line count including itself. For
                // example, with marker "END" and five lines already written it is "END";"6",
                // padded with empty cells to the running width.
                if (checkLine != null && checkLine != "")
                {
                    string[] outputLineArray = new string[columnCount];
                    outputLineArray[0] = "\"" + checkLine + "\"";
                    outputLineArray[1] = "\"" + (lineNumberOutput + 1).ToString() + "\"";
                    for (int colsWrittenTail = 2; colsWrittenTail < outputLineArray.Length; ++colsWrittenTail)
                        outputLineArray[colsWrittenTail] = "\"\"";
                    docWriter.WriteLine(string.Join(Separator.ToString(), outputLineArray));
                    lineNumberOutput += 1;
                }
            }
        }

        /// <summary>
        /// Joins fileName to baseFolder and returns the joined path only if its full form stays
        /// inside the base folder; otherwise it throws. An empty baseFolder means the current
        /// directory.
        /// </summary>
        private static string CombineInsideFolder(string baseFolder, string fileName)
        {
            string combined = System.IO.Path.Combine(baseFolder, fileName);
            string basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            string fullPath = System.IO.Path.GetFullPath(combined);
            // The trailing separator keeps a sibling such as "C:\outer" from matching the base
            // "C:\out"; "..\x.csv" under "C:\out" resolves to "C:\x.csv" and is refused.
            string prefix = basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())
                ? basePath
                : basePath + System.IO.Path.DirectorySeparatorChar;
            // The comparison ignores case, and a rooted fileName is checked the same way because
            // Path.Combine then returns it unchanged.
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new Exception(string.Format("The file name '{0}' points outside the folder '{1}'", fileName, basePath));
            return combined;
        }

        /// <summary>
        /// Exports the document's item collection using a two-line template. The first non-empty
        /// line's first cell is the collection path. The second line lists one lookup expression
        /// per output column. One output row is written per item, with a value only quoted when
        /// needed.
        /// </summary>
        private void ConvertNewDocument(Document doc)
        {
            // A template named after the document type is preferred; only when it is absent does
            // FileSwitcher pick between the two generic template names.
            string templateFilename = System.IO.Path.Combine(DownloadTemplatesFolder, doc.DocumentTypeName + ".csv");

            // ищем кучу путей
            if (!File.Exists(templateFilename))
            {
                templateFilename = ExchangeHelper.FileSwitcher(DownloadTemplatesFolder, "Document" + GetExtension(), "Документ" + GetExtension());
                if (!File.Exists(templateFilename))
                {
                    throw new Exception(string.Format(MultiLang.TR.Translate("AcId1w-206", "Template file not found at path '{0}'"), templateFilename));
                }
            }

            string line;
            string itemsPath = null;
            string[] headerFields = null;
            using (StreamReader tplReader = new StreamReader(templateFilename, GetEncoding()))
            {
                int lineCount = 0;
                while ((line = tplReader.ReadLine()) != null)
                {
                    // парсим файл по разделителю
                    ArrayList headerInfo = CsvParser.ParseLine(line, Separator, 0);
                    if (headerInfo == null || headerInfo.Count == 0) // пропускаем пустые строки
                        continue;

                    // Lines after the second non-empty line are never read, and any cells after
                    // the first on the first line are ignored.
                    if (lineCount == 0)
                    {
                        itemsPath = headerInfo[0] as string;
                        itemsPath = itemsPath.Trim();
                    }
                    else
                    {
                        headerFields = headerInfo.ToArray(typeof(string)) as string[];
                        break;
                    }

                    lineCount += 1;
                }
            }

            // Both template lines are required, so a template with only the collection path fails
            // here rather than producing empty rows.
            if (itemsPath == null || itemsPath == string.Empty)
                throw new Exception(MultiLang.TR.Translate("BFbtsw-71", "Error processing the template \"Document.csv\". The list of fields was not found. Specify a list of fields with the second line of the template, for example, '{Item.Product.Barcode};{Product.Current quantity}'."));

            if (headerFields == null)
                throw new Exception(MultiLang.TR.Translate("BFbttQ-72", "Error processing the template \"Document.csv\". The list of fields was not found. Specify a list of fields with the second line of the template, for example, '{Item.Product.Barcode};{Product.Current quantity}'."));

            // определяем имя
            string name = (string) doc.Name;
            if (name == null || name == String.Empty)
            {
                name = String.Format(MultiLang.TR.Translate("AcIcRA-24", " Document  {0}"), DateTime.Now.ToString(MultiLang.TR.Translate("AcIdeA-202", "dd.MM.yyyy HH.mm")));
            }
            else
            {
                var chars = new char[System.IO.Path.InvalidPathChars.Length + 3];
                System.IO.Path.InvalidPathChars.CopyTo(chars, 0);
                chars[System.IO.Path.InvalidPathChars.Length] = '\\';
                chars[System.IO.Path.InvalidPathChars.Length + 1] = ':';
                chars[System.IO.Path.InvalidPathChars.Length + 2] = '/';
                foreach (char c in chars)
                    name = name.Replace(c, '.');
            }

            // запихиваем документ в сессию
            Session.ActiveSession.SetWithoutEvent("Document", doc);
            // пытаемся спарсить
            IEnumerable itemCollection = Session.ActiveSession.FindTemplateValue(itemsPath) as IEnumerable;

            // A path that does not resolve to an enumerable writes no file and reports nothing.
            if (itemCollection != null)
            {
                string docFilename = System.IO.Path.Combine(downloadFolder, name + ".csv");
                using (StreamWriter docWriter = new StreamWriter(docFilename, false, GetEncoding()))
                {
                    foreach (object dataItem in itemCollection)
                    {
                        Session.ActiveSession.SetWithoutEvent("Item", dataItem);

                        // собираем строку
                        string[] outputLineArray = new string[headerFields.Length];
                        for (int fieldCountOutput = 0; fieldCountOutput < headerFields.Length; ++fieldCountOutput)
                        {
                            //  нужно содержать имя поля документа
                            string fieldKey = headerFields[fieldCountOutput];
                            // An empty expression leaves its slot null, which string.Join writes
                            // as an empty cell.
                            if (fieldKey == null || fieldKey == string.Empty)
                                continue;
                            string foundedStr = Convert.ToString(Session.ActiveSession.FindTemplateValue(fieldKey));
                            bool bb = false;
                            // A value is quoted only if it contains a quote, semicolon, comma or
                            // the current separator; quotes are doubled first, so a b stays a b
                            // while a;b becomes "a;b".
                            if (foundedStr.IndexOf('\"') >= 0)
                            {
                                bb = true;
                                foundedStr = foundedStr.Replace("\"", "\"\"");
                            }
                            if (foundedStr.IndexOf(';') >= 0)
                                bb = true;
                            if (foundedStr.IndexOf(',') >= 0)
                                bb = true;
                            if (foundedStr.IndexOf(Separator) >= 0)
                                bb = true;
                            if (bb)
                                foundedStr = "\"" + foundedStr + "\"";
                            outputLineArray[fieldCountOutput] = foundedStr;
                        }

                        // пишем в выходной файл
                        docWriter.WriteLine(string.Join(Separator.ToString(), outputLineArray));
                    }
                }

                // The message is reported once per document, after the writer is closed, and names
                // the output file without its folder.
                OnProgress(1, string.Format(MultiLang.TR.Translate("AcIdtA-204", "The '{0}' document was converted to the '{1}'file."), doc.Name, Path.GetFileName(docFilename)), false);
            }
        }

        /// <summary>
        /// Public export entry point: chooses the type-specific template when it exists, otherwise
        /// the generic one from FileSwitcher. It does not check that the generic file exists before
        /// handing it to ConvertDocumentWithTemplate.
        /// </summary>
        public override void ConvertDocumentDownload(Document doc)
        {
            string templateFilename = System.IO.Path.Combine(DownloadTemplatesFolder, doc.DocumentTypeName + ".csv");
            if (!File.Exists(templateFilename))
                templateFilename = ExchangeHelper.FileSwitcher(DownloadTemplatesFolder, "Document" + GetExtension(), "Документ" + GetExtension());

            ConvertDocumentWithTemplate(doc, templateFilename);
        }

        /// <summary>
        /// Parses the next raw line with the caller's separator instead of the Separator property.
        /// Parse failures are not routed through ParseItems, so IncorrectRowBehavior is not applied
        /// here, and the row index is always -1.
        /// </summary>
        protected override IList GeneralReadNextRowSelectSeparator(out int rowIndex, bool readNull = true, char separator = ';')
        {
            rowIndex = -1;
            return CsvParser.ParseLine((string)ReadNextExchangerRawData(readNull), separator);
        }
    }
}
