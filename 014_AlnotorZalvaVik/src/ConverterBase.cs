/*
 * Base class for file-format converters that move warehouse data between files on disk and a
 * storage access provider. On import, a template file from the upload-templates folder names the
 * columns. Rows read through a format-specific exchanger are then either assigned into documents,
 * users and pallets through template expressions, or streamed to the provider as tables, cells and
 * products. On export, a document or object is bound to the active session as "Item"/"Document",
 * each template section is evaluated row by row and written to a temporary file, and that file is
 * copied and moved into place only at the end. Only one exchanger is open at a time in
 * mainExchanger, and loading a template opens and closes it, so templates must be read before the
 * data file is opened. Per-document-type and per-table script processors, loaded from ".cs" files,
 * hook into both directions and are cached by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using MultiLang;
using Alnotor.Warehouse;
using Alnotor.Data;
using System.Security.AccessControl;
using System.Security.Principal;
using Special.Configuration;
using Alnotor.Security;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Subclasses supply the file format: GetExtension, CreateExchanger, WriteSectionHeader,
    /// WriteDocElements and ReadSourceDocument are abstract. The read hooks EndOfSource,
    /// GeneralReadNextRow, ReadNextExchangerRawData and InitReader(TextReader) have base versions
    /// that return false, null or -1, so the import loops here depend on an override that reports
    /// rows and eventually sets EndOfSource to true.
    /// </summary>
    public abstract class ConverterBase : IDataConverter, IDisposable
    {
        /// <summary>
        /// Passed to every ExchangeHelper.GetClassFromAssembly call when a processor is loaded from
        /// a ".cs" file. ExcludeAssemblies hands out this same list, so callers fill it in place
        /// before the first import or export.
        /// </summary>
        protected List<string> _listExcludeAssemblies = new List<string>();

        /// <summary>
        /// Optional source of appSettings. Keys read here are "outputPath_&lt;type&gt;",
        /// "DocAlias_&lt;type&gt;", "overwrite&lt;table&gt;", "&lt;table&gt;FileName",
        /// "documentsFileName", "productsFileName" and "incorrectRowBehavior". Every reader checks
        /// for null first and falls back to defaults.
        /// </summary>
        public ConfigurationFile Configuration;

        /// <summary>
        /// When true, the first valid row of a table, cells, products, users or pallets import is
        /// consumed as a header even if a template supplied the field names. The schema then still
        /// comes from the template, and that row is skipped rather than uploaded.
        /// </summary>
        public bool NotReadFirstString { get; set; }

        /// <summary>
        /// Text encoding used by the format; UTF-8 until SetEncoding replaces it, and exposed to
        /// subclasses through the virtual GetEncoding.
        /// </summary>
        private Encoding encoding = Encoding.UTF8;

        /// <summary>
        /// Cell separator used when a template line is split into field names in
        /// ReadAndFormatFieldsString.
        /// </summary>
        protected char TemplateStringSeparator = ';';
        /// <summary>
        /// Column widths parsed from "[n]" suffixes in the last template read by
        /// ReadAndFormatTemplate. It is assigned to the provider's FieldSize before every uploaded
        /// row, and the products schema check renames its keys when a column name is translated.
        /// </summary>
        private Dictionary<string, int> csvFieldSize = new Dictionary<string, int>();
        /// <summary>
        /// Every read and upload of types, warehouses, tables, cells, products, users and documents
        /// goes through this provider. Dispose sets it to null, so the converter cannot be used
        /// after disposal.
        /// </summary>
        protected IStorageAccessProvider storageAccessProvider;

        /// <summary>
        /// Forwarded as the name-lookup flag to BeginUploadProductsArr when a products upload
        /// starts; the constructor turns it on.
        /// </summary>
        public bool CreateProductsNameLookup { get; set; }

        /// <summary>
        /// Gates MoveIsGoodBad and MoveToTemp: when false, neither touches the source file, and
        /// MoveToTemp simply reports success.
        /// </summary>
        public bool IsGoodBad { get; set; }

        /// <summary>
        /// When false, an existing output file is not replaced and an incremented name is chosen
        /// instead. Copies into the additional download folders always get an incremented name
        /// regardless of this flag.
        /// </summary>
        public bool OverwriteOutputFiles { get; set; }

        public IncorrectRowBehaviorEnum IncorrectRowBehavior { get; set; }

        /// <summary>
        /// Null lets the export decide from the template kind whether section headers are written;
        /// a value overrides that choice in ExportDocument and ExportObject.
        /// </summary>
        public bool? writeOutputSectionHeaders { get; set; }

        /// <summary>
        /// Null means field rows are written only for a generated default template (writeFields =
        /// !useTextRows); a value forces the choice for every section.
        /// </summary>
        public bool? WriteOutputSectionFields { get; set; }

        /// <summary>
        /// Key prefix for per-document-type output path templates, for example "outputPath_Inv" =
        /// "{Document.Barcode}", matched case-insensitively.
        /// </summary>
        private const string documentOutputPathPreffix = "outputPath_";
        /// <summary>
        /// Maps a document type's Name to a file-name template. It stays null until the first
        /// ExportDocument calls LoadOutputPathSettings, and remains null when there is no
        /// configuration, so the load is tried again on every export.
        /// </summary>
        protected Dictionary<string, string> documentOutputPathTemplates;

        protected string uploadFolder;
        protected string downloadFolder;
        protected string[] additionalDownloadFolders;
        /// <summary>
        /// Raw DownloadFolder value as the caller set it; downloadFolder and
        /// additionalDownloadFolders are derived from it by the setter.
        /// </summary>
        protected string downloadFolders;
        protected string uploadTemplatesFolder;
        protected string downloadTemplatesFolder;

        /// <summary>
        /// The single open reader or writer. InitReader/InitWriter replace it and DisposeExchanger
        /// closes it and sets it to null, so template loading, which also uses it, must finish
        /// before a data file is opened.
        /// </summary>
        protected IDataProvider mainExchanger;

        /// <summary>
        /// U+FFFD, the Unicode replacement character, appears when bytes could not be decoded. A
        /// template containing it was read with the wrong encoding and is rejected by
        /// CheckEncoding.
        /// </summary>
        private const char badCharUTF8 = '\uFFFD';

        public ConverterBase(IStorageAccessProvider storageAccessProvider)
        {
            this.storageAccessProvider = storageAccessProvider;
            this.CreateProductsNameLookup = true;
        }

        /// <summary>
        /// The finalizer runs the same cleanup as Dispose: it drops the provider and clears the
        /// table processor cache.
        /// </summary>
        ~ConverterBase()
        {
            this.Dispose(false);
        }
        
        /// <summary>
        /// Copies the event delegate to a local before the null check so a handler removed on
        /// another thread between the check and the call is not a problem. Every caller in this
        /// class passes 1 as the progress value and uses iserror to flag the missing-lines report.
        /// </summary>
        protected void OnProgress(int progress, string message, bool iserror)
        {
            var handler = ProgressChanged;
            if (handler != null)
            {
                var info = new ProgressInfo(progress, message, iserror);
                handler(this, info);
            }
        }

        public event ProgressEventHandler ProgressChanged;

        /// <summary>
        /// Compiles or loads the given ".cs" file and returns the first class implementing
        /// ITableProcessor, with the excluded assemblies left out. It returns null when nothing is
        /// found, and callers cache that null too.
        /// </summary>
        private ITableProcessor GetTableProcessor(string strFileName)
        {
            return ExchangeHelper.GetClassFromAssembly<ITableProcessor>(strFileName, this._listExcludeAssemblies);
        }

        protected IDocumentExportProcessor GetDocExporter(string strFileName)
        {
            return ExchangeHelper.GetClassFromAssembly<IDocumentExportProcessor>(strFileName, this._listExcludeAssemblies);
        }

        protected IDocumentImportProcessor GetDocImporter(string strFileName)
        {
            return ExchangeHelper.GetClassFromAssembly<IDocumentImportProcessor>(strFileName, this._listExcludeAssemblies);
        }

        /// <summary>
        /// Collects "outputPath_&lt;alias&gt;" settings whose value is not empty. The alias is
        /// resolved through GetDocumentTypeForName (name, alias or Uni, ignoring case), and the
        /// template is stored under the type's real Name. For example, "outputPath_inv" for a type
        /// named "Invoice" with alias "inv" is stored under "Invoice". Aliases that match no type
        /// are dropped.
        /// </summary>
        protected void LoadOutputPathSettings()
        {
            if (Configuration == null || Configuration.AppSettings == null)
                return;
            documentOutputPathTemplates = new Dictionary<string, string>();
            documentOutputPathTemplates.Clear();

            var appsettings = Configuration.AppSettings;
            foreach (var key0 in appsettings.Keys)
            {
                string key = key0 as string;
                if (!string.IsNullOrEmpty(key) && key.StartsWith(documentOutputPathPreffix, StringComparison.CurrentCultureIgnoreCase)
                    && !string.IsNullOrEmpty(appsettings[key]))
                {
                    var documentTypeAlias = key.Remove(0, documentOutputPathPreffix.Length);
                    var documentType = GetDocumentTypeForName(documentTypeAlias);
                    if (documentType != null)
                    {
                        documentOutputPathTemplates[documentType.Name] = appsettings[key];
                    }
                }
            }
        }

        /// <summary>
        /// Returns the format's file extension including the leading dot. It is concatenated
        /// straight onto names and compared with Path.GetExtension results, for example against
        /// ".csv" when a missing template is tolerated.
        /// </summary>
        public abstract string GetExtension();

        protected string GetFilename(string folder, string name)
        {
            return Path.Combine(folder, name + this.GetExtension());
        }

        protected string UploadFilename(string name)
        {
            return this.GetFilename(this.uploadFolder, name);
        }

        protected string DownloadFilename(string name)
        {
            return this.GetFilename(this.downloadFolder, name);
        }

        public string UploadFolder { get { return this.uploadFolder; } set { this.uploadFolder = value; } }
        /// <summary>
        /// The getter returns the raw string, not the first folder. The setter splits on ';' or
        /// '|': "C:\out;D:\copy||E:\copy2" makes downloadFolder "C:\out" and
        /// additionalDownloadFolders ["D:\copy", "E:\copy2"], with empty parts skipped.
        /// </summary>
        public string DownloadFolder { get { return this.downloadFolders; } set
            {
                this.downloadFolders = value;
                this.additionalDownloadFolders = null;
                // A null or empty value clears both the main folder and the extra folders.
                if (string.IsNullOrEmpty(value))
                {
                    this.downloadFolder = value;
                    return;
                }
                var pathList = value.Split(new char[] { ';', '|' });
                // A single path with no separator leaves additionalDownloadFolders null, so
                // exports make no extra copies.
                if (pathList.Length == 1)
                {
                    this.downloadFolder = value;
                    return;
                }
                this.downloadFolder = pathList[0];
                List<string> folders = new List<string>();
                for (int i = 1; i < pathList.Length; i++)
                {
                    if (!string.IsNullOrEmpty(pathList[i]))
                        folders.Add(pathList[i]);
                }
                this.additionalDownloadFolders = folders.ToArray();
            }
        }
        public string UploadTemplatesFolder { get { return this.uploadTemplatesFolder; } set { this.uploadTemplatesFolder = value; } }
        public string DownloadTemplatesFolder { get { return this.downloadTemplatesFolder; } set { this.downloadTemplatesFolder = value; } }

        /// <summary>
        /// Returns the live list, not a copy, so additions by the caller affect later processor
        /// loads.
        /// </summary>
        public List<string> ExcludeAssemblies {
            get { return this._listExcludeAssemblies; }
        }

        protected virtual Encoding GetEncoding()
        {
            return this.encoding;
        }

        public virtual void SetEncoding(Encoding encoding)
        {
            this.encoding = encoding;
        }

        /// <summary>
        /// True only when the name both starts with '{' and ends with '}'; "{Name" is false, and a
        /// null name throws.
        /// </summary>
        protected bool IsTemplate(string name)
        {
            return name.StartsWith("{") && name.EndsWith("}");
        }

        /// <summary>
        /// After ExchangeHelper.TrimBracesAndQuotes, strips one leading "Document." or "Item."
        /// prefix, ignoring case. For example "{Document.Barcode}" becomes "Barcode"; a name with
        /// neither prefix is returned trimmed but otherwise unchanged.
        /// </summary>
        protected string GetFieldNameFromTemplate(string name)
        {
            name = ExchangeHelper.TrimBracesAndQuotes(name);
            if (name.StartsWith("Document.",StringComparison.InvariantCultureIgnoreCase))
            {
                name = name.Substring("Document.".Length);
            }
            else if (name.StartsWith("Item.", StringComparison.InvariantCultureIgnoreCase))
            {
                name = name.Substring("Item.".Length);
            }
            return name;
        }

        /// <summary>
        /// A template names a document collection when, after prefix stripping, it is DeclaredItems
        /// or CurrentItems (any case) or the name of one of docType's tables.
        /// </summary>
        protected bool IsDocumentCollectionTemplate(string name, DocumentType docType)
        {
            name = GetFieldNameFromTemplate(name);
            if (name.Equals("DeclaredItems", StringComparison.InvariantCultureIgnoreCase)
                || name.Equals("CurrentItems", StringComparison.InvariantCultureIgnoreCase)
                || docType.Tables.FindByName(name) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the "Document." prefix counts, ignoring case, and only after braces and quotes are
        /// trimmed; "{Item.Qty}" is false here but true for IsCollectionItemTemplate.
        /// </summary>
        protected bool IsDocumentFieldTemplate(string name)
        {
            name = ExchangeHelper.TrimBracesAndQuotes(name);
            return name.StartsWith("Document.", StringComparison.InvariantCultureIgnoreCase);
        }

        protected bool IsCollectionItemTemplate(string name)
        {
            name = ExchangeHelper.TrimBracesAndQuotes(name);
            return name.StartsWith("Item.", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Turns one row of template cells into field names and records column widths written as a
        /// trailing "[n]". Null or empty input returns null. Non-string or empty cells become the
        /// placeholder "{null}", so positions stay aligned with data columns.
        /// </summary>
        protected List<string> ReadAndFormatTemplate(object[] list)
        {
            if (list == null || list.Length == 0)
                return null;
            // Starts a fresh width table for each template so widths from a previously loaded
            // template do not leak into this one. It is replaced rather than cleared because the
            // provider may still hold the old dictionary through FieldSize.
            if (csvFieldSize.Count > 0)
                csvFieldSize = new Dictionary<string, int>();
            List<string> values = new List<string>();
            for (int i = 0; i < list.Length; i++)
            {
                string val = list[i] as string;
                if(!string.IsNullOrEmpty(val))
                {
                    val = ExchangeHelper.TrimBracesAndQuotes(val.Trim());
                    // Example: "Name [20]" gives '[' at 5 and ']' at 8, parses "20", removes
                    // "[20]" and trims, so the field becomes "Name" with csvFieldSize["Name"] =
                    // 20. A '[' at position 0, a non-number or a width of 0 or less leaves the
                    // name as is. Two cells with the same name make Dictionary.Add throw.
                    int size0 = val.LastIndexOf('[');
                    int size1 = val.LastIndexOf(']');
                    int size;
                    if (size0 > 0 && size1 > size0 && int.TryParse(val.Substring(size0 + 1, size1 - size0 - 1), out size) && size > 0)
                    {
                        val = val.Remove(size0, size1 - size0 + 1).TrimEnd();
                        csvFieldSize.Add(val, size);
                    }
                }
                else
                    val = "{null}";
                values.Add(val);
            }
            return values;
        }

        /// <summary>
        /// Writes one row of values into exp through template assignments. The active session's
        /// "Item" is set to exp, and values are paired with section items by position. The loop
        /// stops once the values run out, so a short row leaves the trailing fields untouched. The
        /// "Item" variable stays set in the session after the call.
        /// </summary>
        private void IterateSetExpandableValues(DocumentTemplateSectionInfo section, ArrayList values, Expandable exp)
        {
            int count = 0;
            Session.ActiveSession.SetWithoutEvent("Item", exp);
            foreach (DocumentTemplateItemInfo item in section.Items)
            {
                if (values.Count <= count)
                    return;
                object value = values[count];
                try
                {
                    // Null or empty values are skipped and leave the field at its current value.
                    // The finally block still advances count, so later values stay aligned with
                    // their items.
                    if (value == null || value.ToString() == "")
                        continue;

                    // A positive ColumnSize forces the text to that exact width and reports the
                    // change. With ColumnSize 5, "AB" becomes "AB   " and "ABCDEFG" becomes
                    // "ABCDE".
                    if (item.ColumnSize > 0)
                    {
                        string text = value.ToString();
                        if (text.Length < item.ColumnSize)
                        {
                            OnProgress(1, string.Format(TR.Translate("Amxtsw-248", "The {0} value {1} field will be padded with spaces, since it does not reach the max. length ({2})"), item.Name, text, item.ColumnSize), false);
                            text = text.PadRight(item.ColumnSize);
                        }
                        else if (text.Length > item.ColumnSize)
                        {
                            OnProgress(1, string.Format(TR.Translate("AmxttA-249", "The {0} field value {1} will be truncated since it exceeds the max length ({2})"), item.Name, text, item.ColumnSize), false);
                            text = text.Substring(0, item.ColumnSize);
                        }
                        value = text;
                    }

                    // Builds an assignment expression for the session. "{ProductId}" becomes
                    // "Item.ProductId = value", with the cell stored in the session variable
                    // "value". A name that already contains '=' is kept as a complete expression,
                    // so a template can compute the field instead of copying the cell.
                    var fieldNameTempalte = item.Name.TrimStart(' ', '{').TrimEnd(' ', '}');

                    if (!fieldNameTempalte.StartsWith("Item."))
                        fieldNameTempalte = "Item." + fieldNameTempalte;

                    if (!fieldNameTempalte.Contains("="))
                        fieldNameTempalte += " = value";

                    Session.ActiveSession.SetWithoutEvent("value", value);
                    Session.ActiveSession.FindTemplateValue(fieldNameTempalte, true);
                    continue;
                }
                catch (Exception ex)
                {
                    // A failing assignment is logged and the remaining fields are still set, so
                    // one bad cell does not lose the whole row.
                    Log.Write("ConverterBase::IterateSetExpandableValues: SetField failed", ex);
                    continue;
                }
                finally
                {
                    count++;
                }
            }
        }

        /// <summary>
        /// Rejects an item that names a packing but no product. The doc argument is not consulted.
        /// </summary>
        protected void CheckDocumentItem(Document doc, DocumentItem item)
        {
            if (string.IsNullOrEmpty(item.ProductId) && !string.IsNullOrEmpty(item.PackingId))
            {
                throw new Exception(string.Format(TR.Translate("AcIcEQ-15", "The package is specified, but the product code is not specified in the document line. Package ID: '{0}'."), item.PackingId));
            }
        }

        /// <summary>
        /// Routes one data row of a template section to the right part of the document. Sections
        /// ending in "Items" add a line to DeclaredItems or CurrentItems. A document-name section
        /// sets header fields on doc itself. Any other section adds a row to the document table
        /// whose name it contains. The optional importer can supply the new object beforehand and
        /// veto it afterwards.
        /// </summary>
        protected void SetDocumentValues(Document doc, DocumentType docType, IDocumentImportProcessor importer, DocumentTemplateSectionInfo section, ArrayList values)
        {
            if (ExchangeHelper.IsEnds(section.Name, new string[] { "Items" }))
            {
                DocumentItemCollection items = null;
                // Only DeclaredItems and CurrentItems, with or without the "Document." prefix, are
                // recognised. Other names ending in "Items", such as CombinedItems, leave items
                // null, and the row is silently ignored.
                if (section.Name == "DeclaredItems" || section.Name == "Document.DeclaredItems")
                    items = doc.DeclaredItems;
                else if (section.Name == "CurrentItems" || section.Name == "Document.CurrentItems")
                    items = doc.CurrentItems;

                if (items != null)
                {
                    DocumentItem item = null;
                    // The importer may supply a prepared item; a null result falls back to a new
                    // empty item.
                    if (importer != null)
                        item = importer.OnPreDocItem(doc);
                    if (item == null)
                        item = new DocumentItem();
                    IterateSetExpandableValues(section, values, item);
                    // When the row gave no packing, the product's base packing is used, so a row
                    // with only a product code still gets a packing. If the product cannot be
                    // found, PackingId stays empty.
                    if (string.IsNullOrEmpty(item.PackingId))
                    {
                        Product product = item.Product;
                        if (product != null)
                            item.PackingId = product.BasePackingId;
                    }
                    bool append = true;
                    if (importer != null)
                        append = importer.OnPostDocItem(docType, item);
                    if (append)
                    {
                        CheckDocumentItem(doc, item);
                        items.Add(item);
                    }
                }
            }
            else if (ExchangeHelper.IsDocumentName(section.Name))
            {
                IterateSetExpandableValues(section, values, doc);
            }
            else
            {
                var tableName = ExchangeHelper.GetDocumentTableNameOnly(section.Name);
                DocumentTableInfo tableInfo = docType.Tables.FindByName(tableName);
                if (tableInfo != null)
                {
                    Row row = null;
                    if (importer != null)
                        row = importer.OnPreDocTableRow(doc, tableInfo);
                    if (row == null)
                        row = new Row();
                    // The document's table is created on first use with the schema's name, so the
                    // first row of a section also creates the table.
                    DocumentTable table = doc.Tables.FindByName(tableName);
                    if (table == null)
                    {
                        table = new DocumentTable();
                        table.Name = tableInfo.Name;
                        doc.Tables.Add(table);
                    }
                    // The row joins the table before its fields are set and before the importer
                    // sees it. A declined row is removed again afterwards.
                    table.Rows.Add(row);
                    IterateSetExpandableValues(section, values, row);
                    bool append = true;
                    if (importer != null)
                        append = importer.OnPostDocTableRow(docType, tableInfo, row);
                    // One-time fields are evaluated even for a row that is about to be removed,
                    // since removal happens after this call.
                    IterateOneTimeExecutionFields(row, tableInfo);
                    if (!append)
                        table.Rows.Remove(row);
                }
            }
        }

        /// <summary>
        /// Reads each field flagged OneTimeTemplateExecution once through GetField and discards the
        /// value. A failure is logged with the field's name and template, and the loop continues
        /// with the next field.
        /// </summary>
        private void IterateOneTimeExecutionFields(Row row, DocumentTableInfo tableInfo)
        {
            foreach (FieldInfo field in tableInfo.Fields)
            {
                if (field.OneTimeTemplateExecution)
                {
                    try
                    {
                        ((Expandable)row).GetField(field.FieldName);
                    }
                    catch (Exception ex)
                    {
                        Log.Write(string.Format(TR.Translate("AcIcIA-16", "Can not calculate fieldValue '{0}' = '{1}'"), field.FieldName, field.ValueTemplate), ex, Log.LogType.error);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the template used when no download template file exists. It has a "Document"
        /// section with 15 fixed header fields followed by docType's own fields, and a
        /// "CombinedItems" section from CreateDefaultDocumentItemsSection. A null docType returns
        /// null, which ExportDocument reports as an error.
        /// </summary>
        protected virtual DocumentTemplateInfo CreateDefaultDownloadTemplate(DocumentType docType)
        {
            if (docType != null)
            {
                DocumentTemplateInfo docTemplateInfo = new DocumentTemplateInfo(docType.Name);
                DocumentTemplateSectionInfo docSection = new DocumentTemplateSectionInfo("Document");
                AddSectionWithItem(docSection, "Id");
                AddSectionWithItem(docSection, "Name");
                AddSectionWithItem(docSection, "Appointment");
                AddSectionWithItem(docSection, "UserId");
                AddSectionWithItem(docSection, "UserName");
                AddSectionWithItem(docSection, "CreateDate");
                AddSectionWithItem(docSection, "DocumentTypeName");
                AddSectionWithItem(docSection, "WarehouseId");
                AddSectionWithItem(docSection, "Barcode");
                AddSectionWithItem(docSection, "Description");
                AddSectionWithItem(docSection, "DistributeByBarcode");
                AddSectionWithItem(docSection, "ServerHosted");
                AddSectionWithItem(docSection, "DeviceId");
                AddSectionWithItem(docSection, "DeviceName");
                AddSectionWithItem(docSection, "DeviceIP");
                if (docType.Fields.Count > 0)
                {
                    foreach (FieldInfo field in docType.Fields)
                    {
                        AddSectionWithItem(docSection, field.FieldName);
                    }
                }
                docTemplateInfo.Sections.Add(docSection);

                // Only CombinedItems is requested, so a default export writes declared and current
                // lines through that one collection.
                var itemsTable = CreateDefaultDocumentItemsSection(docType, "CombinedItems");
                if (itemsTable.Length > 0)
                {
                    foreach (var itemsSection in itemsTable)
                        docTemplateInfo.Sections.Add(itemsSection);
                }
                return docTemplateInfo;
            }
            return null;
        }

        /// <summary>
        /// The item's Name gets the "Item." prefix for session lookups and the bare name is passed
        /// as the second argument, so "Barcode" is looked up as "Item.Barcode".
        /// </summary>
        private void AddSectionWithItem(DocumentTemplateSectionInfo docSection, string name)
        {
            docSection.Items.Add(new DocumentTemplateItemInfo(docSection, "Item." + name, name));
        }

        /// <summary>
        /// Makes one section per requested name, each with the 13 fixed line fields followed by
        /// docType's extra columns. A null name list gives an empty array.
        /// </summary>
        private DocumentTemplateSectionInfo[] CreateDefaultDocumentItemsSection(DocumentType docType, params string[] sectionNames)
        {
            var itemsFileds = "ProductId,ProductBarcode,ProductName,PackingId,DeclaredQuantity,CurrentQuantity,FirstStorageId,FirstStorageBarcode,SecondStorageId,SecondStorageBarcode,SSCC,RegistrationDate,ExpiredDate".Split(',');
            List<DocumentTemplateSectionInfo> resut = new List<DocumentTemplateSectionInfo>();
            if (sectionNames != null)
            {
                foreach (string sectionName in sectionNames)
                {
                    DocumentTemplateSectionInfo itemsSection = new DocumentTemplateSectionInfo(sectionName);
                    foreach (var itemName in itemsFileds)
                    {
                        AddSectionWithItem(itemsSection, itemName);
                    }
                    if (docType.Columns.Count > 0)
                    {
                        foreach (FieldInfo field in docType.Columns)
                        {
                            AddSectionWithItem(itemsSection, field.FieldName);
                        }
                    }
                    resut.Add(itemsSection);
                }
            }
            return resut.ToArray();
        }

        #region Table Import
        /// <summary>
        /// Builds a section named after the table with one item per schema field, in schema order.
        /// </summary>
        private DocumentTemplateSectionInfo CreateDefaultDocumentTableSection(DocumentTableInfo docTable)
        {
            DocumentTemplateSectionInfo resut = new DocumentTemplateSectionInfo(docTable.Name);
            if (docTable.Fields.Count > 0)
            {
                foreach (FieldInfo field in docTable.Fields)
                {
                    resut.Items.Add(new DocumentTemplateItemInfo(resut, field.FieldName));
                }
            }
            return resut;
        }
        #endregion

        /// <summary>
        /// Splits one raw template line on TemplateStringSeparator. Trailing blank cells are
        /// dropped and inner blank cells become "{null}". For example "A; B;;" gives ["A", "B"]. An
        /// empty input throws, and a line made only of blanks returns null because the list is
        /// created only when a cell is kept.
        /// </summary>
        protected List<string> ReadAndFormatFieldsString(string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException(nameof(value), TR.Translate("AcIcJg-17", "The string with the list of fields cannot be empty."));
            var node = CsvParser.ParseLine(value, TemplateStringSeparator, 0);

            if (node == null || node.Count == 0)
                return null;
            int lastIndex = node.Count - 1;
            // Scans back from the end for the last cell that is not blank, so separators that
            // spreadsheet tools pad onto a line do not turn into empty fields.
            for (; lastIndex >= 0; lastIndex--)
            {
                if (!string.IsNullOrEmpty((node[lastIndex] as string).Trim()))
                    break;
            }
            List<string> columcCounts = null;
            for (int i = 0; i <= lastIndex; i++)
            {
                if (columcCounts == null)
                    columcCounts = new List<string>();

                string name = node[i] as string;
                if(!string.IsNullOrEmpty(name))
                  name = name.Trim();
                else
                  name = "{null}";
                columcCounts.Add(name);
            }
            return columcCounts;
        }

        /// <summary>
        /// Produces the column names for a table upload. Without template names, the first row's
        /// cells become the names, and blank cells become "{empty}". With template names, it checks
        /// that the row has at least as many cells and that no name is empty, and trims braces and
        /// quotes in place. Returns an array; if neither a template nor headers exist, it throws.
        /// </summary>
        private string[] CheckAndReturnTableSchema(List<string> fieldNames, IList headers)
        {
            bool autoHeaders = false;
            if ((fieldNames == null || fieldNames.Count == 0) && headers != null && headers.Count > 0)
            {
                fieldNames = new List<string>();
                var headerArray = ConvertValues(headers);

                foreach (string head in headerArray)
                {
                    string name = null;
                    if (string.IsNullOrEmpty(head))
                        name = "{empty}";
                    else
                        name = ExchangeHelper.TrimBracesAndQuotes(head);
                    fieldNames.Add(name);
                }
                autoHeaders = true;
            }
            if (fieldNames != null)
            {
                if (!autoHeaders)
                {
                    // This count check needs both template names and a header row.
                    // ImportTableForUpload passes headers only when no template exists, so from
                    // that caller the check does not fire.
                    if (headers != null && headers.Count > 0 && fieldNames.Count > headers.Count)
                        throw new Exception(TR.Translate("AcIcLQ-18", "The number of fields in the file is less than the number of fields in the template"));
                    for (int i = 0; i < fieldNames.Count; i++)
                    {
                        if (string.IsNullOrEmpty(fieldNames[i]))
                            throw new Exception(TR.Translate("AcIcMA-19", "The table column name cannot be empty!"));
                        fieldNames[i] = ExchangeHelper.TrimBracesAndQuotes(fieldNames[i]);
                    }
                }
                return fieldNames.ToArray();
            }
            throw new Exception(TR.Translate("AcIcMg-20", "The schema cannot be empty."));
        }

        /// <summary>
        /// Creates a fresh exchanger for writing and opens it for output. The firstRow argument is
        /// not passed on, and a null exchanger from CreateExchanger makes the call return false.
        /// </summary>
        protected virtual bool InitWriter(string filename, int firstRow = 0)
        {
            this.mainExchanger = this.CreateExchanger();
            if (this.mainExchanger == null)
                return false;
            return this.mainExchanger.InitExchange(filename, ExchangeDirection.To, 0, null);
        }

        /// <summary>
        /// The base class cannot read from a TextReader; ImportTableAndUpload with a reader only
        /// works in a subclass that overrides this.
        /// </summary>
        protected virtual bool InitReader(TextReader reader)
        {
            return false;
        }

        /// <summary>
        /// Replaces mainExchanger with a new one opened for input. firstRow and firstLastColumn
        /// come from the template's position, as GeneralLoadTemplate reported them.
        /// </summary>
        protected virtual bool InitReader(string filename, int firstRow = 0, FirstLastColumn firstLastColumn = null)
        {
            this.mainExchanger = this.CreateExchanger();
            return this.mainExchanger.InitExchange(filename, ExchangeDirection.From, firstRow, firstLastColumn);
        }

        /// <summary>
        /// Writes the section marker and/or the field-name row before a section's data.
        /// ExportDocument and ExportObject decide the two flags from the template kind and the
        /// output header settings.
        /// </summary>
        protected abstract void WriteSectionHeader(DocumentTemplateSectionInfo section, bool writeHeader = true,
            bool writeFields = true);

        /// <summary>
        /// The table-specific read falls back to the general one, ignoring the table and schema;
        /// subclasses can read typed columns here.
        /// </summary>
        protected virtual IList ReadNextRowForTable(DocumentTableInfo tableInfo, string[] schema, bool readNull = true)
        {
            int index;
            return this.GeneralReadNextRow(out index, readNull);
        }

        protected virtual IList GeneralReadNextRow(out int rowIndex, bool readNull = true)
        {
            rowIndex = -1;
            return null;
        }

        protected virtual object ReadNextExchangerRawData(bool readNull = true)
        {
            return null;
        }

        protected virtual void WriteRow(object data)
        {
            mainExchanger.SendData(data);
        }

        /// <summary>
        /// Writes one evaluated row (an ArrayList of values in section item order) for the given
        /// section.
        /// </summary>
        protected abstract void WriteDocElements(DocumentTemplateSectionInfo section, object value);

        /// <summary>
        /// Evaluates every template item of the section for each object and writes one row per
        /// object. Each object is bound to the session as "Item" before its items are evaluated. An
        /// item whose original text contains '{' is processed as a template string with embedded
        /// expressions. Otherwise its name is looked up as a path, with "Item." added if missing.
        /// Evaluation errors abort the export.
        /// </summary>
        protected void IterateWriting(DocumentTemplateSectionInfo section, IEnumerable<object> exps)
        {
            foreach (object exp in exps)
            {
                System.Collections.ArrayList row = null;
                foreach (DocumentTemplateItemInfo item in section.Items)
                {
                    if (row == null)
                        row = new System.Collections.ArrayList(section.Items.Count);
                    try
                    {
                        Session.ActiveSession.SetWithoutEvent("Item", exp);
                        object val = null;
                        if (item.OriginalNameValue.IndexOf('{') >= 0)
                        {
                            val = Session.ActiveSession.ProcessTemplate(item.OriginalNameValue);
                        }
                        else
                        {
                            string itemName = item.Name;
                            if (!itemName.StartsWith("Item."))
                                itemName = "Item." + itemName;
                            val = Session.ActiveSession.FindTemplateValue(itemName, true);
                        }
                        row.Add(val);
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
                // A section with no items never creates a row, so nothing is written for it.
                if (row != null)
                    WriteDocElements(section, row);
            }
        }

        /// <summary>
        /// Applies one template line to a section. The first line read for a section creates its
        /// items. For each name the outer braces are removed, a trailing "[n]" width is parsed, and
        /// obsolete names are translated. A later line for the same section must have exactly as
        /// many names and only renames the existing items, keeping their widths.
        /// </summary>
        protected virtual void FillDocumentTemplateItemInfo(DocumentTemplateSectionInfo parentSection, string strLineText)
        {
            if (parentSection == null)
                throw new ArgumentNullException("parentSection");

            List<string> templatNames = ReadAndFormatFieldsString(strLineText);
            if (templatNames != null && templatNames.Count > 0)
            {
                if (parentSection.Items.Count == 0)
                {
                    foreach (var templatName in templatNames)
                    {
                        if (string.IsNullOrEmpty(templatName))
                            throw new ArgumentException(TR.Translate("AcIcNQ-21", "The field name cannot be empty."));
                        var currentTemplate = templatName.TrimStart('{').TrimEnd('}');
                        int size;
                        // "{Qty[5]}" becomes "Qty[5]", the last '['-part "5]" trims to "5", so
                        // size 5 and the name "Qty". When parsing fails, TryParse leaves size 0,
                        // so ColumnSize 0 means no fixed width.
                        if (int.TryParse(currentTemplate.Split('[').Last().TrimEnd(']'), out size) && size > 0)
                        {
                            currentTemplate = currentTemplate.Substring(0, currentTemplate.LastIndexOf('[')).TrimEnd();
                        }

                        bool asItemValue;
                        currentTemplate = DocumentNames.TranslateObsoleteName(currentTemplate, out asItemValue);
                        DocumentTemplateItemInfo item = new DocumentTemplateItemInfo(parentSection, currentTemplate);
                        // The untranslated text is kept in OriginalNameValue and Alias, so
                        // IterateWriting can still see the '{' that marks a template expression.
                        item.OriginalNameValue = templatName;
                        item.Alias = templatName;
                        item.ColumnSize = size;
                        parentSection.Items.Add(item);
                    }
                }
                else
                {
                    // A second line with a different count throws, reporting the section's count
                    // first and the line's count second.
                    if (templatNames.Count != parentSection.Items.Count)
                        throw new Exception(String.Format(TR.Translate("AcIcOQ-22", "The number of headers does not match the number of templates. {0} != {1}"), parentSection.Items.Count, templatNames.Count));
                    int currentItemIndex = -1;
                    foreach (var templatName in templatNames)
                    {
                        currentItemIndex++;
                        if (string.IsNullOrEmpty(templatName))
                            throw new ArgumentException(TR.Translate("AcIcNQ-21", "The field name cannot be empty."));
                        var currentTemplate = templatName.TrimStart('{').TrimEnd('}');
                        bool asItemValue;
                        currentTemplate = DocumentNames.TranslateObsoleteName(currentTemplate, out asItemValue);
                        DocumentTemplateItemInfo item = parentSection.Items[currentItemIndex];
                        item.Name = currentTemplate;
                        item.OriginalNameValue = templatName;
                    }
                }
            }
        }

        /// <summary>
        /// Reads a document template file line by line through the exchanger. Lines starting with
        /// '#' open a new section, and every other line fills the current section's items. Lines
        /// before the first '#' go into a section named defaultSectionName. Any failure is logged
        /// and yields null, and the exchanger is always closed, so calling this replaces and closes
        /// whatever mainExchanger was open.
        /// </summary>
        protected virtual DocumentTemplateInfo LoadDocTemplate(string filename, string defaultSectionName = "DeclaredItems")
        {
            DocumentTemplateInfo docTemplate = null;
            try
            {
                if (!string.IsNullOrEmpty(filename) && System.IO.File.Exists(filename)
                    && InitReader(filename))
                {
                    docTemplate = new DocumentTemplateInfo(System.IO.Path.GetFileNameWithoutExtension(filename));
                    DocumentTemplateSectionInfo docSection = null;
                    while (!EndOfSource)
                    {
                        string strLineText = (string)this.ReadNextExchangerRawData();
                        if (!string.IsNullOrEmpty(strLineText))
                        {
                            // Trailing separators are removed first, so "#DeclaredItems;;;" opens
                            // the section "DeclaredItems".
                            strLineText = strLineText.TrimEnd(';');
                            if (strLineText.StartsWith("#"))
                            {
                                string name = strLineText.Substring(1);
                                // The section name drops the outer braces, every "Document." and
                                // surrounding spaces, so "#{Document.CurrentItems}" names the
                                // section "CurrentItems". The text after '#' is kept as
                                // OriginalNameValue.
                                DocumentTemplateSectionInfo newSection = new DocumentTemplateSectionInfo(name.TrimStart('{').TrimEnd('}').Replace("Document.", "").Trim());
                                newSection.OriginalNameValue = name;
                                docTemplate.Sections.Add(newSection);
                                docSection = newSection;
                            }
                            else
                            {
                                if (docSection == null)
                                {
                                    var defaultName = defaultSectionName;
                                    var newSection = new DocumentTemplateSectionInfo(defaultName);
                                    newSection.OriginalNameValue = defaultName;
                                    docTemplate.Sections.Add(newSection);
                                    docSection = newSection;
                                }
                                this.FillDocumentTemplateItemInfo(docSection, strLineText);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any read or parse error, including a header/template count mismatch, discards
                // the whole template rather than returning part of it.
                docTemplate = null;
                Log.Write(TR.Translate("AcIcPw-23", "ConverterBase::LoadDocTemplate failed"), ex);
            }
            finally
            {
                DisposeExchanger();
            }
            return docTemplate;
        }

        /// <summary>
        /// Replaces every invalid file-name or path character, plus ':' and '/', with '.'. With
        /// noslash true the backslash is replaced as well: "A/B:C\D" becomes "A.B.C.D". With
        /// noslash false the backslash is kept, so "Out\X:1" stays a relative subfolder path
        /// "Out\X.1".
        /// </summary>
        public static string CleanDocName(string docName, bool noslash)
        {
            var list = new List<char>();
            list.AddRange(System.IO.Path.GetInvalidFileNameChars());
            list.AddRange(System.IO.Path.GetInvalidPathChars());
            list.Add(':');
            list.Add('/');
            if (noslash)
            {
                if (!list.Contains('\\'))
                    list.Add('\\');
            }
            else
                list.Remove('\\');

            foreach (char c in list)
            {
                docName = docName.Replace(c, '.');
            }
            return docName;
        }

        /// <summary>
        /// Возвращает имя файла для сохранения
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public virtual string GetDocumentName(Document doc)
        {
            // An empty name falls back to a translated, timestamped name to the minute; otherwise
            // the name is cleaned with backslashes replaced, so the result is a single file name
            // without folders.
            string docName = doc.Name;
            if (docName == null || docName == string.Empty)
            {
                docName = String.Format(TR.Translate("AcIcRA-24", " Document  {0}"), DateTime.Now.ToString(TR.Translate("AcIdeA-202", "dd.MM.yyyy HH.mm")));
            }
            else
            {
                docName = CleanDocName(docName, true);
            }
            return docName;
        }

        /// <summary>
        /// Sets a variable in the shared active session used by every template evaluation in this
        /// class, so later exports and imports can refer to it.
        /// </summary>
        public void SetSessionVariable(string name, object val)
        {
            Session.ActiveSession.SetWithoutEvent(name, val);
        }

        /// <summary>
        /// Resolves the document type by the document's type name through the provider and
        /// delegates to Export(doc, docType). An unknown type throws, and a null document returns
        /// null.
        /// </summary>
        public virtual string Export(Document doc)
        {
            if (doc == null)
                return null;
            try
            {
                DocumentType docType = null;
                DocumentTypeCollection docTypes = storageAccessProvider.GetDocumentTypes();
                if (docTypes != null)
                    docType = docTypes.FindByName(doc.DocumentTypeName);
                if (docType == null)
                {
                    throw new Exception(String.Format(TR.Translate("AcIcTQ-25", "Document type not found in '{0}'configuration"), doc.DocumentTypeName));
                }
                return Export(doc, docType);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The base converter produces no exported text; subclasses override this.
        /// </summary>
        public virtual string Export(Document doc, DocumentType docType)
        {
            return null;
        }

        public virtual void ConvertDocumentDownload(Document doc)
        {
        }

        /// <summary>
        /// Same type lookup as Export, then runs the file export with no explicit template, so the
        /// template is searched for in the download templates folder.
        /// </summary>
        public virtual void ExportDocument(Document doc)
        {
            if (doc == null)
                return;
            try
            {
                DocumentType docType = null;
                DocumentTypeCollection docTypes = storageAccessProvider.GetDocumentTypes();
                if (docTypes != null)
                    docType = docTypes.FindByName(doc.DocumentTypeName);
                if (docType == null)
                {
                    throw new Exception(String.Format(TR.Translate("AcIcTQ-25", "Document type not found in '{0}'configuration"), doc.DocumentTypeName));
                }
                ExportDocument(doc, docType, null);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A template is accepted only if no section name and no item name contains the replacement
        /// character.
        /// </summary>
        private bool CheckEncoding(DocumentTemplateInfo docTemplate)
        {
            foreach (DocumentTemplateSectionInfo section in docTemplate.Sections)
            {
                if (section.Name.IndexOf(badCharUTF8) > -1)
                    return false;
                foreach (var templateItem in section.Items)
                {
                    if (templateItem.Name.IndexOf(badCharUTF8) > -1)
                        return false;
                }
            }
            return true;
        }

        private bool CheckEncoding(IEnumerable<string> template)
        {
            foreach (var item in template)
            {
                if (item.IndexOf(badCharUTF8) > -1)
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// Writes one document to a file in the download folder. A template is chosen or generated,
        /// the document is bound to the session as "Document", and each section's rows are written
        /// to "&lt;name&gt;.dctmp". The finally block then copies that file to the extra folders
        /// and moves it to the final name, so a partial file never appears under the final name. An
        /// export processor for the type can change settings, veto the export or take it over
        /// entirely.
        /// </summary>
        public virtual void ExportDocument(Document doc, DocumentType docType, string templateFilename)
        {
            if (doc == null) return;
            string tmpFileName = "";
            string fileName = "";
            try
            {
                bool useTextRows = false;
                // Template search order: the given file, then "<DownloadTemplatesFolder>\<type
                // name><ext>", then the generic document template picked by
                // ExchangeHelper.FileSwitcher from its two names. The last two steps only run when
                // a templates folder is configured.
                if (string.IsNullOrEmpty(templateFilename) || !File.Exists(templateFilename))
                {
                    if(!string.IsNullOrEmpty(downloadTemplatesFolder))
                    templateFilename = Path.Combine(DownloadTemplatesFolder, doc.DocumentTypeName + this.GetExtension());
                }
                if (!File.Exists(templateFilename) && !string.IsNullOrEmpty(downloadTemplatesFolder))
                {
                    templateFilename = ExchangeHelper.FileSwitcher(DownloadTemplatesFolder, "Document" + this.GetExtension(), "Документ" + this.GetExtension());
                }


                DocumentTemplateInfo docTemplate;
                // Only when the search fails inside a configured templates folder is a default
                // template generated. A template loaded from a file sets useTextRows, which
                // changes how headers and field rows are written below.
                if (!File.Exists(templateFilename) && !string.IsNullOrEmpty(downloadTemplatesFolder))
                {
                    docTemplate = CreateDefaultDownloadTemplate(docType);
                    if (docTemplate == null)
                        throw new Exception(string.Format(TR.Translate("AcIcUw-26", "The '{0}' document template is missing and the default template cannot be created!"), doc.DocumentTypeName));
                }
                else
                {
                    docTemplate = this.LoadDocTemplate(templateFilename);
                    useTextRows = true;
                }

                // Rejects templates decoded with the wrong encoding before anything is written.
                if (!CheckEncoding(docTemplate))
                {
                    throw new Exception(TR.Translate("AcIcVg-27", "Invalid encoding of the document template file"));
                }


                string docName;
                docName = doc.Name;
                // Unlike GetDocumentName, the fallback name includes seconds, and only invalid
                // file-name characters are replaced here.
                if (docName == null || docName == string.Empty)
                {
                    docName = String.Format(TR.Translate("AcIcRA-24", " Document  {0}"), DateTime.Now.ToString(TR.Translate("Amxt8A-250", "dd.MM.yyyy HH.mm.ss")));
                }
                else
                {
                    char[] replaceSymbols = Path.GetInvalidFileNameChars();
                    foreach (char replSymbol in replaceSymbols)
                    {
                        docName = docName.Replace(replSymbol, '.');
                    }
                }
                // The document type and the document are placed in the session so "Document."
                // expressions in templates and in the output path template resolve against this
                // export.
                Session.ActiveSession.DocumentType = docType;
                Session.ActiveSession.SetWithoutEvent("Document", doc);

                // Rows are written to a temporary ".dctmp" file next to the target; the final name
                // can still change below through an output path template or a FileName section.
                tmpFileName = Path.Combine(downloadFolder, docName + ".dctmp");
                fileName = Path.Combine(downloadFolder, docName + this.GetExtension());

                if(this.documentOutputPathTemplates == null)
                    LoadOutputPathSettings();
                if (this.documentOutputPathTemplates != null &&
                    documentOutputPathTemplates.ContainsKey(doc.DocumentTypeName))
                {
                    // A configured output path template is evaluated against the document. A
                    // relative result is placed under downloadFolder and a rooted one is used as
                    // is. The format extension is added when the name has none, and the target
                    // folder is created so the final move cannot fail for a missing directory.
                    string name = ProcessFileNameTemplate(doc, documentOutputPathTemplates[doc.DocumentTypeName]);
                    if (!string.IsNullOrEmpty(name))
                    {
                        name = CleanDocName(name, false);
                        if (!Path.IsPathRooted(name))
                            fileName = Path.Combine(downloadFolder, name);
                        else
                            fileName = name;
                        if (string.IsNullOrEmpty(Path.GetExtension(name)))
                            fileName += this.GetExtension();

                        var workDir = Path.GetDirectoryName(fileName);
                        if(!Directory.Exists(workDir))
                            Directory.CreateDirectory(workDir);
                    }
                }

                // The export processor is looked up once per type name and cached, so a missing
                // ".cs" file is not searched for again.
                var processor = GetDocExporter(docType);
                if (processor != null)
                {
                    if (processor is IProcessorParams)
                    {
                        (processor as IProcessorParams).ConvertFolder = downloadFolder;
                        (processor as IProcessorParams).TemplatesFolder = this.DownloadTemplatesFolder;
                        (processor as IProcessorParams).FilePath = fileName;
                        (processor as IProcessorParams).DocTemplate = docTemplate;
                    }

                    // Returning false from OnPreExport cancels the export. The finally block still
                    // runs, but no temporary file exists, so nothing is moved.
                    if (!processor.OnPreExport(this.storageAccessProvider, docType, doc))
                        return;

                    // A full-document processor writes the output itself, and the template-driven
                    // writing below is skipped.
                    if (processor.IsExportFullDocument)
                    {
                        processor.ExportDocFull(docType, doc, downloadFolder, DownloadTemplatesFolder);
                        return;
                    }
                }

                if (InitWriter(tmpFileName))
                {
                    foreach (var section in docTemplate.Sections)
                    {
                        DocumentItemCollection items = null;
                        var listValue = new List<Object>();
                        Alnotor.Warehouse.DocumentTable tableInfo = null;
                        // A "FileName" section writes no rows. Its first item is evaluated to
                        // override the output name, resolved under downloadFolder, and it takes
                        // precedence over an earlier output path template.
                        if (ExchangeHelper.IsDocumentName(section.Name))
                            listValue.Add(doc);
                        else if (section.Name == "FileName")
                        {
                            var fileNameString = GetFileNameForDoc(doc, section);
                            if (!string.IsNullOrEmpty(fileNameString))
                            {
                                fileNameString = CleanDocName(fileNameString, false);
                                fileName = Path.Combine(downloadFolder, fileNameString);
                                if (string.IsNullOrEmpty(Path.GetExtension(fileNameString)))
                                    fileName += this.GetExtension();
                            }
                        }
                        else if (ExchangeHelper.IsEnds(section.Name, new string[] { "Items" }))
                        {
                            // Item sections map exactly to CombinedItems, DeclaredItems or
                            // CurrentItems. OnPreDocItem filters which lines are written.
                            if(section.Name == "CombinedItems")
                            items = doc.CombinedItems;
                            else if (section.Name == "DeclaredItems")
                                items = doc.DeclaredItems;
                            else if (section.Name == "CurrentItems")
                                items = doc.CurrentItems;

                            if (items != null)
                            {
                                foreach (DocumentItem item in items)
                                {
                                    if (processor != null)
                                    {
                                        var append = processor.OnPreDocItem(docType, item);
                                        if(append)
                                            listValue.Add(item);
                                    }
                                    else
                                        listValue.Add(item);
                                }
                            }
                        }
                        else
                        {
                            // Any other section name is taken as a document table. A table the
                            // document lacks writes nothing, and rows are filtered through
                            // OnPreDocTableRow with the table's schema.
                            var tableName = ExchangeHelper.GetDocumentTableNameOnly(section.Name);
                            tableInfo = doc.Tables.FindByName(tableName);
                            if (tableInfo != null)
                            {
                                foreach (Row row in tableInfo.Rows)
                                {
                                    if (processor != null)
                                    {
                                        var append = processor.OnPreDocTableRow(docType.Tables.FindByName(tableInfo.Name), row);
                                        if (append)
                                            listValue.Add(row);
                                    }
                                    else
                                        listValue.Add(row);
                                }
                            }
                        }

                        if (listValue.Count > 0)
                        {
                            // Example: with no output overrides, a template read from a file
                            // (useTextRows true) writes no field rows and writes section headers
                            // only when it has more than one section. The generated default
                            // template writes both.
                            bool writeFields = WriteOutputSectionFields == null ? !useTextRows : WriteOutputSectionFields.Value;
                            if (writeOutputSectionHeaders != null && useTextRows)
                                WriteSectionHeader(section, writeOutputSectionHeaders.Value, writeFields);
                            else if (!useTextRows)
                            {
                                WriteSectionHeader(section);
                            }
                            else
                            {
                                WriteSectionHeader(section, docTemplate.Sections.Count > 1, writeFields);
                            }
                            IterateWriting(section, listValue);
                            
                            // After the section is written, the post hooks receive every row or
                            // item of that table or collection, including those that
                            // OnPreDocTableRow or OnPreDocItem left out.
                            if (processor != null)
                            {
                                if (tableInfo != null)
                                {
                                    foreach (Row row in tableInfo.Rows)
                                    {
                                        processor.OnPostDocTableRow(docType.Tables.FindByName(tableInfo.Name), row);
                                    }
                                }
                                else if (items != null)
                                {
                                    foreach (DocumentItem item in items)
                                    {
                                        processor.OnPostDocItem(docType, item);
                                    }
                                }
                            }
                        }
                    }
                    if (processor != null)
                    {
                        processor.OnPostExport(docType, doc);
                    }
                }
            }
            catch
            {
                // On failure the exchanger is closed first, because the temporary file may still
                // be open, and then the temporary file is deleted. This makes the CopyFile and
                // MoveFile calls in finally return without creating output files.
                DisposeExchanger();
                if (File.Exists(tmpFileName))
                    File.Delete(tmpFileName);
                throw;
            }
            finally
            {
                DisposeExchanger();
                // Without overwrite, "doc.csv" becomes "doc1.csv" if "doc.csv" exists, and so on.
                // The extra folders below always get such an incremented name.
                if (this.OverwriteOutputFiles == false)
                {
                    fileName = this.GetNewIncFileName(fileName);
                }
                if (this.additionalDownloadFolders != null && this.additionalDownloadFolders.Length > 0)
                {
                    string onlyName = Path.GetFileName(fileName);
                    foreach (string folder in this.additionalDownloadFolders)
                    {
                        string COneFile = Path.Combine(folder, onlyName);
                        COneFile = this.GetNewIncFileName(COneFile);
                        CopyFile(tmpFileName, COneFile);
                    }
                }
                // The move happens last, after all copies, because it removes the temporary file
                // the copies are made from.
                MoveFile(tmpFileName, fileName);
            }
        }

        /// <summary>
        /// Exports any object through a download template chosen by SelectAndLoadTemplate. The
        /// object is exposed in the session both as "Document" and under its type name. Sections
        /// are filled from the object itself, from a FileName section or from a list property named
        /// after the section, written to "&lt;name&gt;.obtmp" and finally moved like
        /// ExportDocument's output.
        /// </summary>
        public virtual void ExportObject(object obj, string fileName)
        {
            if (obj == null)
                return;
            string tmpFileName = "";
            string dstFileName = "";
            try
            {
                bool useTextRows = false;

                // A missing template throws here, or inside SelectAndLoadTemplate when no file
                // matches. After this check useTextRows is always true.
                DocumentTemplateInfo docTemplate = SelectAndLoadTemplate(obj);
                if (docTemplate == null)
                    throw new Exception(string.Format(TR.Translate("AcIcWg-28", "The '{0}' template is missing!"), obj.GetType().Name));
                if (docTemplate != null)
                    useTextRows = true;

                string objName = obj.GetType().Name;

                // Without a file name, the type name and the current time to the minute are used;
                // invalid file-name characters are then replaced with '.'.
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = String.Format("{0} {1}", objName, DateTime.Now.ToString("dd.MM.yyyy HH.mm"));
                }
                char[] replaceSymbols = Path.GetInvalidFileNameChars();
                foreach (char replSymbol in replaceSymbols)
                {
                    fileName = fileName.Replace(replSymbol, '.');
                }


                tmpFileName = Path.Combine(downloadFolder, fileName + ".obtmp");
                dstFileName = Path.Combine(downloadFolder, fileName + this.GetExtension());

                Session.ActiveSession.SetVariableValue("Document", obj);
                Session.ActiveSession.SetVariableValue(objName, obj);


                if (InitWriter(tmpFileName))
                {
                    foreach (var section in docTemplate.Sections)
                    {
                        IList pt = null;
                        var listValue = new List<Object>();
                        // A section named after the object's type, or a document-name section,
                        // writes the object itself as a single row.
                        if (ExchangeHelper.IsDocumentName(section.Name) || section.Name == objName)
                            listValue.Add(obj);
                        else if (section.Name == "FileName")
                        {
                            var fileNameString = GetFileNameForDoc(obj, section);
                            if (!string.IsNullOrEmpty(fileNameString))
                            {
                                fileNameString = CleanDocName(fileNameString, false);
                                dstFileName = Path.Combine(downloadFolder,
                                    fileNameString + this.GetExtension());
                            }
                        }
                        else
                        {
                            // Other sections are read as the property path "<type
                            // name>.<section>". Only a non-null IList result is written, one row
                            // per element, so a scalar or missing property writes nothing.
                            pt = Session.ActiveSession.FindTemplateValue(String.Format("{0}.{1}", objName, section.Name), true) as IList;

                            if (pt != null)
                            {
                                foreach (var item in pt)
                                {
                                    listValue.Add(item);
                                }
                            }
                        }


                        if (listValue.Count > 0)
                        {
                            bool writeFields = WriteOutputSectionFields == null ? !useTextRows : WriteOutputSectionFields.Value;
                            // Unlike ExportDocument, an explicit header setting applies even
                            // without text rows.
                            if (writeOutputSectionHeaders != null)
                                WriteSectionHeader(section, writeOutputSectionHeaders.Value, writeFields);
                            else if (!useTextRows)
                            {
                                WriteSectionHeader(section, true, writeFields);
                            }
                            else
                            {
                                WriteSectionHeader(section, docTemplate.Sections.Count > 1, writeFields);
                            }
                            IterateWriting(section, listValue);
                        }
                    }

                }
            }
            catch (Exception)
            {
                DisposeExchanger();
                if (File.Exists(tmpFileName))
                    File.Delete(tmpFileName);
                throw;
            }
            finally
            {
                DisposeExchanger();
                if (this.OverwriteOutputFiles == false)
                {
                    dstFileName = this.GetNewIncFileName(dstFileName);
                }
                if (this.additionalDownloadFolders != null && this.additionalDownloadFolders.Length > 0)
                {
                    string onlyName = Path.GetFileName(dstFileName);
                    foreach (string folder in this.additionalDownloadFolders)
                    {
                        string COneFile = Path.Combine(folder, onlyName);
                        COneFile = this.GetNewIncFileName(COneFile);
                        CopyFile(tmpFileName, COneFile);
                    }
                }
                MoveFile(tmpFileName, dstFileName);
            }
        }

        /// <summary>
        /// Chooses a download template for obj. The default pattern "&lt;type name&gt;*&lt;ext&gt;"
        /// is searched in DownloadTemplatesFolder, and no match throws. A single match is loaded
        /// directly. Among several, the first file (in Directory.GetFiles order) whose first
        /// "SelectTemplate" item evaluates to true for obj wins, and a file with no such section
        /// wins at once. If none qualifies, null is returned.
        /// </summary>
        protected DocumentTemplateInfo SelectAndLoadTemplate(object obj, string templateFilename ="") 
        {
            if (string.IsNullOrEmpty(templateFilename))
            {
                templateFilename = obj.GetType().Name + "*" + this.GetExtension();
            }
            string[] templateFiles = System.IO.Directory.GetFiles(DownloadTemplatesFolder, templateFilename);
            if (templateFiles == null || templateFiles.Length == 0)
            {
                throw new Exception(string.Format(TR.Translate("AcIcWg-28", "The '{0}' template is missing!"), templateFilename));
            }
            if (templateFiles.Length == 1)
            {
                return this.LoadDocTemplate(templateFiles[0]);
            }

            // Selection expressions run in a separate session, so setting "Item" here does not
            // disturb the active session used for the export.
            Session tmpSession = new Session();
            foreach (var file in templateFiles)
            {
                var defTempl = LoadDocTemplate(file);
                if (defTempl != null)
                {
                    DocumentTemplateSectionInfo templateSection = defTempl.Sections["SelectTemplate"];
                    if(templateSection == null || templateSection.Items.Count == 0)
                        return defTempl;
                    DocumentTemplateItemInfo tempalteItem = templateSection.Items[0];
                    tmpSession.SetWithoutEvent("Item", obj);
                    try
                    {
                        var result = tmpSession.FindTemplateValue(tempalteItem.OriginalNameValue, true);
                        if (result == null)
                        {
                            Log.Write(string.Format(TR.Translate("AcIcXQ-29", "The {0} expression returns null. True or false is expected."), tempalteItem.OriginalNameValue));
                        }
                        // Only a boolean true selects a template. Null is logged, and errors are
                        // logged while the next file is tried.
                        if (result is bool && ((bool)result))
                        {
                            return defTempl;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Log.Write(TR.Translate("AcIcYQ-30", "Selecting a template to upload"), ex);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Evaluates the first item of a FileName section against doc, which is bound as both
        /// "Item" and "Document". A '{' means template text; otherwise a path with "Item." added
        /// unless it already starts with "Item." or "Document.". A non-string result fails the cast
        /// and, like any error, is logged and gives null, as does a section with no items.
        /// </summary>
        public static string GetFileNameForDoc(object doc, DocumentTemplateSectionInfo section)
        {
            string result = null;
            if (section.Items.Count == 0)
            {
                return null;
            }
            DocumentTemplateItemInfo tempalteItem = section.Items[0];
            try
            {
                Session.ActiveSession.SetWithoutEvent("Item", doc);
                Session.ActiveSession.SetWithoutEvent("Document", doc);
                object val = null;
                if (tempalteItem.OriginalNameValue.IndexOf('{') >= 0)
                {
                    val = Session.ActiveSession.ProcessTemplate(tempalteItem.OriginalNameValue);
                }
                else
                {
                    string itemName = tempalteItem.Name;
                    if (!itemName.StartsWith("Item.") && !itemName.StartsWith("Document."))
                        itemName = "Item." + itemName;
                    val = Session.ActiveSession.FindTemplateValue(itemName, true);
                }
                return (string) val;
            }
            catch (System.Exception ex)
            {
                Log.Write("GetFileNameForDoc ", ex);
            }
            return result;
        }

        /// <summary>
        /// Same evaluation as GetFileNameForDoc, but for a template string from configuration.
        /// Failures are logged as warnings and return null, which leaves the caller's default file
        /// name in place.
        /// </summary>
        public static string ProcessFileNameTemplate(object doc, string template)
        {
            string result = null;
            if (string.IsNullOrEmpty(template))
                return result;
            try
            {
                Session.ActiveSession.SetWithoutEvent("Item", doc);
                Session.ActiveSession.SetWithoutEvent("Document", doc);
                object val = null;
                if (template.IndexOf('{') >= 0)
                {
                    val = Session.ActiveSession.ProcessTemplate(template);
                }
                else
                {
                    string itemName = template;
                    if (!itemName.StartsWith("Item.") && !itemName.StartsWith("Document."))
                        itemName = "Item." + itemName;
                    val = Session.ActiveSession.FindTemplateValue(itemName, true);
                }
                return (string)val;
            }
            catch (System.Exception ex)
            {
                Log.Write(string.Format("ProcessFileNameTemplate '{0}'", template), ex, Log.LogType.warn);
            }
            return result;
        }

        /// <summary>
        /// Replaces the destination, then makes the moved file inherit access rules from its new
        /// folder. SetAccessRuleProtection(false, ...) turns inheritance on, so the ACL carried
        /// over from the temporary location does not stay on its own. A missing source returns
        /// silently, and all failures are logged without throwing.
        /// </summary>
        public static void MoveFile(string sourceFileName, string destFileName)
        {
            if (!File.Exists(sourceFileName))
                return;
            try
            {
                if (File.Exists(destFileName))
                    File.Delete(destFileName);
                File.Move(sourceFileName, destFileName);
                try
                {
                    FileSecurity fs = File.GetAccessControl(destFileName);
                    // Failing to change inheritance is logged at info level only; the file has
                    // already been moved at that point.
                    fs.SetAccessRuleProtection(false, true);
                    File.SetAccessControl(destFileName, fs);
                }
                catch (System.Exception ex)
                {
                    Log.Write(string.Format("SetAccessRuleProtection '{0}'", destFileName), ex, Log.LogType.info);
                }
            }
            catch (System.Exception ex)
            {
                Log.Write("MoveFile ", ex);
            }
        }

        /// <summary>
        /// Overwrites the destination and applies the same ACL inheritance step as MoveFile. A
        /// missing source returns silently and errors are only logged.
        /// </summary>
        public static void CopyFile(string sourceFileName, string destFileName)
        {
            if (!File.Exists(sourceFileName))
                return;
            try
            {
                File.Copy(sourceFileName, destFileName, true);
                try
                {
                    FileSecurity fs = File.GetAccessControl(destFileName);
                    fs.SetAccessRuleProtection(false, true);
                    File.SetAccessControl(destFileName, fs);
                }
                catch (System.Exception ex)
                {
                    Log.Write(string.Format("SetAccessRuleProtection '{0}'", destFileName), ex, Log.LogType.info);
                }
            }
            catch (System.Exception ex)
            {
                Log.Write("CopyFile ", ex);
            }
        }

        /// <summary>
        /// Closes and forgets the current exchanger, so repeated calls, as in ExportDocument's
        /// catch and finally, are harmless.
        /// </summary>
        protected virtual void DisposeExchanger()
        {
            if (this.mainExchanger != null)
            {
                this.mainExchanger.CloseExchange();
                this.mainExchanger = null;
            }
        }

        /// <summary>
        /// Rewinds the open exchanger if there is one; false when nothing is open.
        /// </summary>
        protected virtual bool ResetExchanger()
        {
            if (this.mainExchanger != null)
            {
                return this.mainExchanger.ResetExchange();
            }
            return false;
        }

        /// <summary>
        /// Fills doc from the already opened source using the template sections. ImportDocument
        /// calls it only after InitReader(file) succeeded.
        /// </summary>
        protected abstract void ReadSourceDocument(DocumentType docType, IDocumentImportProcessor docImporter, DocumentTemplateInfo docTemplate, ref Document doc);

        protected abstract IDataProvider CreateExchanger();

        /// <summary>
        /// Loops in this class read while this is false; subclasses must report the end of their
        /// source here.
        /// </summary>
        protected virtual bool EndOfSource
        {
            get {
                return false;
            }
        }

        /// <summary>
        /// A row counts as data only if it has at least one non-null cell and its first cell is not
        /// a string starting with '#'. For example ["#Items", "x"] is a section marker and ["",
        /// null] is not data, while [null, "5"] is valid.
        /// </summary>
        protected virtual bool IsReadedValid(IList array)
        {
            bool result = true;
            if (array == null || array.Count == 0)
            {
                result = false;
            }
            else
            {
                bool nullArr = true;
                foreach (var item in array)
                {
                    if (item != null)
                    {
                        nullArr = false;
                        break;
                    }
                }
                if (nullArr)
                {
                    result = false;
                }
                if (result)
                {
                    //first to check string for details
                    string str = array[0] as string;
                    if (!string.IsNullOrEmpty(str) && str.StartsWith("#"))
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        #region DocumentExport

        private Dictionary<string, IDocumentExportProcessor> docExporters;

        /// <summary>
        /// The export processor cache, created on first access and keyed by document type name;
        /// null entries record that no processor file was found.
        /// </summary>
        protected Dictionary<string, IDocumentExportProcessor> DocumentExporters
        {
            get
            {
                if (this.docExporters == null)
                {
                    this.docExporters = new Dictionary<string, IDocumentExportProcessor>();
                }
                return this.docExporters;
            }
        }
        #endregion
        #region DocumentImport

        private Dictionary<string, IDocumentImportProcessor> docImporters;
        /// <summary>
        /// The import processor cache, keyed by document type name like the export cache.
        /// </summary>
        private Dictionary<string, IDocumentImportProcessor> DocumentImporters
        {
            get
            {
                if (this.docImporters == null)
                {
                    this.docImporters = new Dictionary<string, IDocumentImportProcessor>();
                }
                return this.docImporters;
            }
        }
        #endregion

        #region Table Import

        private Dictionary<string, ITableProcessor> tableProcessors;

        /// <summary>
        /// The table processor cache keyed by table name; Dispose clears it.
        /// </summary>
        protected Dictionary<string, ITableProcessor> TableProcessors
        {
            get
            {
                if (this.tableProcessors == null)
                {
                    this.tableProcessors = new Dictionary<string, ITableProcessor>();
                }
                return this.tableProcessors;
            }
        }

        public void ImportTableAndUpload(string tableFilename, DocumentTableInfo tableInfo)
        {
            this.ImportTableAndUpload(tableFilename, tableInfo, null);
        }

        /// <summary>
        /// Imports a table file, or a reader's content, and uploads it through the provider. The
        /// table's processor is resolved from the cache or from
        /// "&lt;UploadTemplatesFolder&gt;\&lt;table name&gt;.cs". It is held in fields read by the
        /// upload event handlers, so only one table upload per converter can run at a time. A
        /// missing file with no reader returns without doing anything.
        /// </summary>
        public void ImportTableAndUpload(string tableFilename, DocumentTableInfo tableInfo, TextReader reader)
        {
            try
            {
                WereWarnings = false;
                if (reader == null && !File.Exists(tableFilename))
                {
                    return;
                }

                this.uploadTableInfo = tableInfo;
                // TryGetValue sets the out field to null when the name is absent, so the processor
                // is loaded from the file and cached, null included.
                if (!this.TableProcessors.TryGetValue(tableInfo.Name, out this.uploadTableProcessor))
                {
                    if (this.uploadTableProcessor == null)
                    {
                        string processorFile = Path.Combine(this.UploadTemplatesFolder, tableInfo.Name + ".cs");
                        this.uploadTableProcessor = this.GetTableProcessor(processorFile);
                    }
                    this.TableProcessors.Add(tableInfo.Name, this.uploadTableProcessor);
                }
                ImportTableForUpload(tableFilename, tableInfo, reader);
            }
            finally
            {
                // Clearing these fields ends the processor's part even if the upload threw.
                this.uploadTableProcessor = null;
                this.uploadTableInfo = null;
            }
        }

        private ITableProcessor uploadTableProcessor;

        private DocumentTableInfo uploadTableInfo;

        /// <summary>
        /// Streams the rows of one table to the provider. It subscribes to the provider's upload
        /// events so the processor can take part, loads the template, opens the source, and sends a
        /// schema once followed by one call per row. In finally it closes the upload only if it
        /// began and unsubscribes the handlers.
        /// </summary>
        private void ImportTableForUpload(string tableFilename, DocumentTableInfo tableInfo, TextReader reader)
        {
            bool hasTable = false;
            try
            {
                this.storageAccessProvider.UploadingTableBegining += this.connector_UploadingTableBegining;
                this.storageAccessProvider.UploadingTableRowAdded += this.connector_UploadingTableRowAdded;
                this.storageAccessProvider.UploadingTableRowAdding += this.connector_UploadingTableRowAdding;
                this.storageAccessProvider.UploadingTableEnding += this.connector_UploadingTableEnding;

                // The template is the source's file name in the upload templates folder, otherwise
                // "<table name>" with the source's extension.
                string upSourceFilePath = Path.Combine(this.UploadTemplatesFolder, Path.GetFileName(tableFilename));
                if (!File.Exists(upSourceFilePath))
                {
                    upSourceFilePath = Path.Combine(this.UploadTemplatesFolder, tableInfo.Name + Path.GetExtension(tableFilename));
                }
                // The template is loaded before the source is opened, because loading it opens and
                // closes mainExchanger.
                List<string> fieldNames = LoadTemplateForTable(upSourceFilePath);

                
                int counter = 0;
                int schemaLenght = 0;
                bool initResult = false;
                if (reader == null)
                {
                    initResult = InitReader(tableFilename);
                }
                else
                {
                    initResult = InitReader(reader);
                }
                // "overwrite<table name>" turns off replacing existing rows only with a parseable
                // "false"; any other or missing value keeps overwriting on.
                bool overwriteExisting = true;
                string overwriteSetting = Configuration != null && Configuration.AppSettings != null ? Configuration.AppSettings["overwrite" + this.uploadTableInfo.Name] : null;
                if(!string.IsNullOrEmpty(overwriteSetting))
                {
                    if(!bool.TryParse(overwriteSetting, out overwriteExisting))
                      overwriteExisting = true;
                }

                string[] schema = fieldNames != null ? fieldNames.ToArray() : null;
                
                if (initResult)
                {
                    var currentTable = this.uploadTableInfo;
                    while (!EndOfSource)
                    {
                        IList pt = ReadNextRowForTable(currentTable, schema);

                        if (IsReadedValid(pt))
                        {
                            // The first valid row fixes the schema and starts the upload. When the
                            // names came from the row itself, or NotReadFirstString is set, that
                            // row is treated as a header and not uploaded.
                            if (counter == 0)
                            {
                                var autoGenHeaders = NotReadFirstString || fieldNames == null;
                                schema = CheckAndReturnTableSchema(fieldNames, fieldNames != null ? null : pt);
                                schemaLenght = schema.Length;
                                

                                this.storageAccessProvider.BeginUploadTableArr(schema, this.uploadTableInfo.Name, overwriteExisting);
                                hasTable = true;

                                if (autoGenHeaders)
                                {
                                    counter++;
                                    continue;
                                }
                            }
                            if (!hasTable)
                                return;

                            // Cells beyond the schema are cut off, so a row with 7 cells against a
                            // 5-column schema sends only its first 5.
                            if (pt.Count > schemaLenght)
                            {
                                List<object> correctPT = new List<object>(schemaLenght);
                                for (int i = 0; i < schemaLenght; i++)
                                {
                                    correctPT.Add(pt[i]);
                                }
                                pt = correctPT;
                            }

                            // Widths from the last loaded template are handed over with every row.
                            this.storageAccessProvider.FieldSize = this.csvFieldSize;
                            this.storageAccessProvider.AddRowToUploadTableArr(this.ConvertValues(pt));
                            // Progress is reported when counter reaches each multiple of 10000
                            // before incrementing; a skipped header row also counts.
                            if (counter % 10000 == 0 && counter != 0)
                            {
                                OnProgress(1, String.Format(MultiLang.TR.Translate("AcIcfw-31", "Processed {0} lines of the source file"), counter), false);
                            }
                            counter++;
                        }
                    }
                }
            }
            finally
            {
                // EndUploadTableArr runs only after BeginUploadTableArr, so a file with no valid
                // rows never opens or closes an upload.
                DisposeExchanger();
				
                if (hasTable)
                  this.storageAccessProvider.EndUploadTableArr();
                
                this.storageAccessProvider.UploadingTableBegining -= this.connector_UploadingTableBegining;
                this.storageAccessProvider.UploadingTableRowAdded -= this.connector_UploadingTableRowAdded;
                this.storageAccessProvider.UploadingTableRowAdding -= this.connector_UploadingTableRowAdding;
                this.storageAccessProvider.UploadingTableEnding -= this.connector_UploadingTableEnding;
            }
        }

        /// <summary>
        /// Событие окончания выгрузки таблицы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void connector_UploadingTableEnding(object sender, TableExchangeEventArgs e)
        {
            // At the end of the upload the processor receives the collected rows. Handled is set
            // only when there is a processor and the rows are not null.
            if (this.uploadTableProcessor != null)
            {
                RowCollection rows = e.Rows;
                if (rows != null)
                {
                    this.uploadTableProcessor.OnPostTable(this.uploadTableInfo, ref rows);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Событие добавления строки таблицы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void connector_UploadingTableRowAdding(object sender, TableExchangeEventArgs e)
        {
            // With a processor, the processor creates each new row, and Handled tells the provider
            // to use it.
            if (this.uploadTableProcessor != null)
            {
                Row row = this.uploadTableProcessor.OnPreTableRow(this.uploadTableInfo);
                e.Row = row;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Событие окончания создания сторки таблицы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void connector_UploadingTableRowAdded(object sender, TableExchangeEventArgs e)
        {
            // The processor's OnPostTableRow result becomes Handled, so it can decide per row.
            // Without a processor or row, Handled is true.
            if (this.uploadTableProcessor != null)
            {
                Row row = e.Row;
                if (row != null)
                {
                    bool result = this.uploadTableProcessor.OnPostTableRow(this.uploadTableInfo, ref row);
                    e.Handled = result;
                    return;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Событие создания таблицы для выгрузки
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void connector_UploadingTableBegining(object sender, TableExchangeEventArgs e)
        {
            // The processor may supply the initial row collection when the upload begins.
            if (this.uploadTableProcessor != null)
            {
                RowCollection rows = this.uploadTableProcessor.OnPreTable(this.uploadTableInfo);
                e.Rows = rows;
                e.Handled = true;
            }
        }
        #endregion

        #region Caller's method

        /// <summary>
        /// Возвращает имя файла контейнеров
        /// </summary>
        /// <returns></returns>
        public string GetPalletsFileName()
        {
            // Tries each alternative name in palletsBookName in order under uploadFolder with the
            // format extension and returns the first file that exists, or null.
            var names = palletsBookName.Split(new char[] { '|' });

            string result = null;
            foreach (var name in names)
            {
                string fileName = Path.Combine(uploadFolder, name + this.GetExtension());
                if (File.Exists(fileName))
                {
                    result = fileName;
                    break;
                }
            }
            return result;
        }

        protected Alnotor.Warehouse.Environment GetEnvironment()
        {
            return this.storageAccessProvider.GetEnvironment();
        }

        /// <summary>
        /// A direct cast, so a provider of another type throws InvalidCastException; null is
        /// returned only when no provider is set.
        /// </summary>
        protected T CastExchangeProvider<T>() where T: class, IStorageAccessProvider
        {
            if (this.storageAccessProvider != null)
                return (T)this.storageAccessProvider;
            return null;
        }

        /// <summary>
        /// Returns null when the provider has no tables or no table of that name.
        /// </summary>
        protected DocumentTableInfo FindTableByName(string tableName)
        {
            DocumentTableInfoCollection tables = this.storageAccessProvider.GetTableInfos();
            if (tables != null)
                return tables.FindByName(tableName);
            return null;
        }

        protected ProductCollection GetProducts()
        {
            return this.storageAccessProvider.GetProducts();
        }

        protected DocumentTypeCollection GetDocumentTypes()
        {
            return this.storageAccessProvider.GetDocumentTypes();
        }

        /// <summary>
        /// Runs one Directory.GetFiles per '|'-separated filter and concatenates the results, so a
        /// file matched by two filters appears twice.
        /// </summary>
        private static string[] GetFiles(string sourceFolder, string filters, System.IO.SearchOption searchOption)
        {
            return filters.Split('|').SelectMany(filter => System.IO.Directory.GetFiles(sourceFolder, filter, searchOption)).ToArray();
        }

        /// <summary>
        /// Collects every file that GetTableFilename hands out for any environment table,
        /// lower-cased for comparison. lastTableName is reset before each table and at the end so
        /// the stateful iterator starts clean for the next caller.
        /// </summary>
        private HashSet<string> GetTablesFiles()
        {
            HashSet<string> allTableFiles = new HashSet<string>();
            
            var env = GetEnvironment();
            foreach (DocumentTableInfo ti in env.Tables)
            {
                string file = string.Empty;
                this.lastTableName = string.Empty;
                while (GetTableFilename(ti.Name, out file) )
                {
                    if (!string.IsNullOrEmpty(file))
                        allTableFiles.Add(file.ToLower());
                }
            }
            this.lastTableName = string.Empty;
            return allTableFiles;
        }

        /// <summary>
        /// Removes the reference files (cells, pallets, products, users, the environment file and
        /// any table file) from a document file list, comparing lower-cased paths. When nothing is
        /// left it returns null, not an empty array.
        /// </summary>
        private string[] FilterDocumentFileNames(string[] files, bool checkExtension = true)
        {
            List<string> filteredFiles = new List<string>();

            string cellsFileName = this.GetCellsFileName(this.uploadFolder);

            string pallFileName = this.GetPalletsFileName();

            var productFileNames = this.GetProductsFileNames(true);
            if (cellsFileName == null)
                cellsFileName = "";
            if (pallFileName == null)
                pallFileName = "";
            if (productFileNames == null)
                productFileNames = new FilePathWithTemplate[0];

            cellsFileName = cellsFileName.ToLower();
            pallFileName = pallFileName.ToLower();
            var userFileName = this.GetUsersFileName().ToLower();

            var allTableFiles = this.GetTablesFiles();
            
            foreach (string file in files)
            {
                if (checkExtension == false || file.EndsWith(this.GetExtension()))
                {
                    // Product entries without a path are ignored, and the environment file is
                    // matched by its name alone, in any folder.
                    if (file.ToLower() == cellsFileName || file.ToLower() == pallFileName || productFileNames.FirstOrDefault(x => x != null && x.FilePath != null && x.FilePath.ToLower() == file.ToLower()) != null
                        || file.ToLower() == userFileName
                        || Path.GetFileName(file).ToLower() == Synchronizer.environmentFileName.ToLower()
                        )
                    {
                        continue;
                    }
                    if (!allTableFiles.Contains(file.ToLower()))
                    {
                        filteredFiles.Add(file);
                    }
                }
                
            }
            if (filteredFiles.Count > 0)
            {
                return filteredFiles.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Lists document files in uploadFolder using the "documentsFileName" mask, or
        /// "*&lt;ext&gt;" without one. A mask ending in ".*" takes the format extension, so
        /// "Doc_*.*" becomes "Doc_*.csv" for ".csv". No files at all gives an empty array, while
        /// files that are all filtered out give null.
        /// </summary>
        public string[] GetDocumentFilenames()
        {
            string nameMask = "";
            if (this.Configuration != null && !string.IsNullOrEmpty(Configuration.AppSettings["documentsFileName"]))
            {
                nameMask = Configuration.AppSettings["documentsFileName"];
                if (nameMask.EndsWith(".*"))
                    nameMask = nameMask.Substring(0, nameMask.Length - 2) + this.GetExtension();
            }
            else
            {
                nameMask = "*" + this.GetExtension();
            }
            var ext = System.IO.Path.GetExtension(nameMask);
            // A mask with a concrete extension also requires each file to end with it, ignoring
            // case; wildcard extensions skip this check.
            var extension = string.IsNullOrEmpty(ext) || ext.Contains('*') || ext.Contains('?') ? "" : ext.ToLower();
            var files = DirectoryHelper.GetDirectoryFiles(uploadFolder, nameMask, SearchOption.TopDirectoryOnly);
            if (files.Length == 0)
            {
                return new string[0];
            }
            var listfiles = new List<string>();
            foreach (var f in files)
            {
                if (string.IsNullOrEmpty(extension) || f.ToLower().EndsWith(extension))
                    listfiles.Add(f);
            }
            files = listfiles.ToArray();
            return this.FilterDocumentFileNames(files, false);
        }

        /// <summary>
        /// Alternative file names for the pallets reference file, tried in order and separated by
        /// '|'.
        /// </summary>
        static string palletsBookName = "Контейнеры|pallets|Паллеты|Палеты";

        /// <summary>
        /// Returns the first cells file found under uploadFolder among the names in cellsBookName,
        /// or null.
        /// </summary>
        public string GetCellsFileName()
        {
            var names = cellsBookName.Split(new char[] { '|' });

            string result = null;
            foreach (var name in names)
            {
                string fileName = UploadFilename(name);
                if (File.Exists(fileName))
                {
                    result = fileName;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Same search as GetCellsFileName(), but in the given folder.
        /// </summary>
        public string GetCellsFileName(string strFolder)
        {
            var names = cellsBookName.Split(new char[] { '|' });

            string result = null;
            foreach (var name in names)
            {
                string fileName = Path.Combine(strFolder, name + this.GetExtension());
                if (File.Exists(fileName))
                {
                    result = fileName;
                    break;
                }
            }
            return result;
        }

        public FilePathWithTemplate[] GetProductsFileNames()
        {
            return GetProductsFileNames(false);
        }

        private static readonly string defaultProductsTemplate = "Номенклатура";


        /// <summary>
        /// Returns product source files paired with their masks. With the "productsFileName"
        /// setting, each '|'-separated mask contributes the matching files in uploadFolder. Unless
        /// allIncludingDefault is set, that list is the result. Otherwise, or with no setting, the
        /// first existing default products file is appended. When none exists, that last entry has
        /// a null path, so the array is never empty in that case.
        /// </summary>
        public FilePathWithTemplate[] GetProductsFileNames(bool allIncludingDefault)
        {
            List<FilePathWithTemplate> ret = new List<FilePathWithTemplate>();
            if (this.Configuration != null && !string.IsNullOrEmpty(Configuration.AppSettings["productsFileName"]))
            {
                var sets = Configuration.AppSettings["productsFileName"].Trim().Split('|');
                foreach (var nameMask0 in sets)
                {
                    var nameMask = nameMask0;
                    // "Goods_*.*" becomes "Goods_*.xml" for a ".xml" converter; files must then
                    // end with ".xml" in any case.
                    if (nameMask.EndsWith(".*"))
                        nameMask = nameMask.Substring(0, nameMask.Length - 2) + this.GetExtension();

                    var ext = System.IO.Path.GetExtension(nameMask);
                    var extension = string.IsNullOrEmpty(ext) || ext.Contains('*') || ext.Contains('?') ? "" : ext.ToLower();

                    var files = DirectoryHelper.GetDirectoryFiles(uploadFolder, nameMask, SearchOption.TopDirectoryOnly);

                    foreach (var file in files)
                    {
                        if (string.IsNullOrEmpty(extension) || file.ToLower().EndsWith(extension))
                            ret.Add(new FilePathWithTemplate(file, nameMask));
                    }
                }
                if(!allIncludingDefault)
                    return ret.ToArray();
            }

            
            var names = productsBookName.Split(new char[] { '|' });
            
            string productsFile = null;
            foreach (var name in names)
            {
                string fileName = UploadFilename(name);
                if (File.Exists(fileName))
                {
                    productsFile = fileName;
                    break;
                }
            }
            ret.Add(new FilePathWithTemplate(productsFile));
            return ret.ToArray();
        }

        /// <summary>
        /// Unlike the cells and pallets lookups, a missing users file yields "" rather than null,
        /// which lets FilterDocumentFileNames call ToLower on it.
        /// </summary>
        public string GetUsersFileName()
        {
            var names = usersBookName.Split(new char[] { '|' });

            string result = "";
            foreach (var name in names)
            {
                string fileName = UploadFilename(name);
                if (File.Exists(fileName))
                {
                    result = fileName;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// A stateful iterator over the source files of one table: each call with the same name
        /// returns the next file until it returns false. A different name restarts it. With
        /// "&lt;table&gt;FileName" set, matching files are listed once and handed out one by one.
        /// Without it, UploadFilename(table) is returned once, existing or not. For example,
        /// "Stock" without a setting gives true with "...\Stock.csv", then false.
        /// </summary>
        public bool GetTableFilename(string tableName, out string filename)
        {
            if (this.lastTableName != tableName)
            {
                this.tableFiles = new Dictionary<string, bool>();
                this.lastTableName = tableName;
                this.lastFileSent = false;
            }
            else if (this.lastFileSent)
            {
                filename = string.Empty;
                return false;
            }

            if (this.Configuration != null && !string.IsNullOrEmpty(Configuration.AppSettings[tableName + "FileName"]))
            {
                // The file list is built only on the first call for a table; later calls just look
                // for an entry not yet handed out.
                if (tableFiles.Count == 0)
                {
                    var sets = Configuration.AppSettings[tableName + "FileName"].Trim().Split('|');
                    foreach (var nameMask0 in sets)
                    {
                        var nameMask = nameMask0;
                        if (nameMask.EndsWith(".*"))
                            nameMask = nameMask.Substring(0, nameMask.Length - 2) + this.GetExtension();

                        var ext = System.IO.Path.GetExtension(nameMask);
                        var extension = string.IsNullOrEmpty(ext) || ext.Contains('*') || ext.Contains('?') ? "" : ext.ToLower();

                        var files = DirectoryHelper.GetDirectoryFiles(uploadFolder, nameMask, SearchOption.TopDirectoryOnly);

                        if (files.Length == 0)
                            continue;

                        foreach (var file in files)
                        {
                            if (string.IsNullOrEmpty(extension) || file.ToLower().EndsWith(extension))
                                tableFiles[file] = false;
                        }
                    }
                }
                
                // Each file is marked as handed out before it is returned; the method returns
                // right after the change, so the enumeration does not continue over a changed
                // dictionary.
                foreach (var key in tableFiles.Keys)
                {
                    if(!tableFiles[key])
                    {
                        tableFiles[key] = true;
                        filename = key;
                        return true;
                    }
                }
                filename = string.Empty;
                return false;
            }
            
            filename = UploadFilename(tableName);
            this.lastFileSent = true;
            return true;
        }
        #endregion

        #region Import for upload
        /// <summary>
        /// Like the table schema check, but without the empty-name check. Every name, from a
        /// template or from headers, goes through CellsColumnNames.TranslateObsoleteFieldName. A
        /// template list is rewritten in place, which ImportPalletsAndUpload relies on when it
        /// later searches that list for "Barcode".
        /// </summary>
        private string[] CheckAndReturnCellsSchema(List<string> fieldNames, IList headers)
        {
            bool autoHeaders = false;
            if (fieldNames == null || fieldNames.Count == 0)
            {
                if (headers != null && headers.Count > 0)
                {
                    fieldNames = new List<string>();
                    var headerArray = ConvertValues(headers);

                    foreach (string head in headerArray)
                    {
                        string name = null;
                        if (string.IsNullOrEmpty(head))
                            name = "{empty}";
                        else
                            name = ExchangeHelper.TrimBracesAndQuotes(head);
                        fieldNames.Add(name);
                    }
                    autoHeaders = true;
                }
            }

            if (fieldNames != null)
            {
                if (!autoHeaders)
                {
                    if (headers != null && headers.Count > 0 && fieldNames.Count > headers.Count)
                        throw new Exception(TR.Translate("AcIcLQ-18", "The number of fields in the file is less than the number of fields in the template"));
                }
                for (int i = 0; i < fieldNames.Count; i++)
                {
                    fieldNames[i] =  CellsColumnNames.TranslateObsoleteFieldName(fieldNames[i]);
                }
                return fieldNames.ToArray();
            }
            throw new Exception(TR.Translate("AcIcMg-20", "The schema cannot be empty."));
        }

        /// <summary>
        /// Copies any IList into a new object array so the provider gets a plain array; null stays
        /// null.
        /// </summary>
        protected virtual object[] ConvertValues(IList array)
        {
            if (array != null)
            {
                object[] objs = new object[array.Count];
                array.CopyTo(objs, 0);
                return objs;
            }
            return null;
        }

        /// <summary>
        /// Uploads a cells file. Its template is the same file name in the upload templates folder.
        /// The first valid row fixes the schema and opens the cells upload, and each later valid
        /// row is sent as is, without trimming surplus cells. The upload is closed in finally only
        /// if it was opened.
        /// </summary>
        public void ImportCellsAndUpload(string upSourceFilePath, bool overwriteExisting = true)
        {
            bool hasCell = false;
            try
            {
                WereWarnings = false;
                if (string.IsNullOrEmpty(upSourceFilePath))
                {
                    return;
                }
                string templFilePath = Path.Combine(this.UploadTemplatesFolder, Path.GetFileName(upSourceFilePath));
                List<string> fieldNames = LoadTemplateForCells(templFilePath);
                if (InitReader(upSourceFilePath))
                {
                    int counter = 0;
                    while (!EndOfSource)
                    {
                        int index;
                        IList pt = GeneralReadNextRow(out index);
                        if (IsReadedValid(pt))
                        {
                            if (counter == 0)
                            {
                                // Without a template, or with NotReadFirstString, the first valid
                                // row is consumed as the header.
                                var autoGenHeaders = NotReadFirstString || fieldNames == null;
                                string[] schema = CheckAndReturnCellsSchema(fieldNames, fieldNames != null? null : pt);
                                this.storageAccessProvider.BeginUploadCellsArr(schema, overwriteExisting);
                                hasCell = true;

                                if (autoGenHeaders || fieldNames == null)
                                {
                                    counter++;
                                    continue;
                                }
                            }
                            if (!hasCell)
                                return;
                            this.storageAccessProvider.FieldSize = this.csvFieldSize;
                            this.storageAccessProvider.AddCellToUploadArr(this.ConvertValues(pt));

                            counter++;
                        }
                    }
                }
            }
            finally
            {
                this.DisposeExchanger();
                if (hasCell)
                    this.storageAccessProvider.EndUploadCellsArr();
            }
        }

        /// <summary>
        /// Like the cells schema check, but translates names with ProductColumnNames. When a name
        /// changes, its csvFieldSize width moves to the new name: "Old[10]" translated to "New"
        /// leaves csvFieldSize["New"] = 10. The move uses Add, so it throws if the new name already
        /// has a width.
        /// </summary>
        private string[] CheckAndReturnProductsSchema(List<string> fieldNames, IList headers)
        {
            bool autoHeaders = false;
            if (fieldNames == null || fieldNames.Count == 0)
            {
                if (headers != null && headers.Count > 0)
                {
                    fieldNames = new List<string>();
                    var headerArray = ConvertValues(headers);

                    foreach (string head in headerArray)
                    {
                        string name = null;
                        if (string.IsNullOrEmpty(head))
                            name = "{empty}";
                        else
                            name = ExchangeHelper.TrimBracesAndQuotes(head);
                        fieldNames.Add(name);
                    }
                    autoHeaders = true;
                }
            }
            if (fieldNames != null)
            {
                if (!autoHeaders)
                {
                    if (headers != null && headers.Count > 0 && fieldNames.Count > headers.Count)
                        throw new Exception(TR.Translate("AcIcLQ-18", "The number of fields in the file is less than the number of fields in the template"));
                }
                for (int i = 0; i < fieldNames.Count; i++)
                {
                    var fieldName = fieldNames[i];
                    fieldNames[i] = ProductColumnNames.TranslateObsoleteFieldName(fieldNames[i]);
                    if (fieldNames[i] != fieldName && csvFieldSize.ContainsKey(fieldName))
                    {
                        csvFieldSize.Add(fieldNames[i], csvFieldSize[fieldName]);
                        csvFieldSize.Remove(fieldName);
                    }
                }
                return fieldNames.ToArray();
            }
            throw new Exception(TR.Translate("AcIcMg-20", "The schema cannot be empty."));
        }

        /// <summary>
        /// Like the cells schema check, but translates names with UserColumnNames and keeps no
        /// widths.
        /// </summary>
        private string[] CheckAndReturnUsersSchema(List<string> fieldNames, IList headers)
        {
            bool autoHeaders = false;
            if (fieldNames == null || fieldNames.Count == 0)
            {
                if (headers != null && headers.Count > 0)
                {
                    fieldNames = new List<string>();
                    var headerArray = ConvertValues(headers);

                    foreach (string head in headerArray)
                    {
                        string name = null;
                        if (string.IsNullOrEmpty(head))
                            name = "{empty}";
                        else
                            name = ExchangeHelper.TrimBracesAndQuotes(head);
                        fieldNames.Add(name);
                    }
                    autoHeaders = true;
                }
            }
            if (fieldNames != null)
            {
                if (!autoHeaders)
                {
                    if (headers != null && headers.Count > 0 && fieldNames.Count > headers.Count)
                        throw new Exception(TR.Translate("AcIcLQ-18", "The number of fields in the file is less than the number of fields in the template"));
                }
                for (int i = 0; i < fieldNames.Count; i++)
                {
                    fieldNames[i] = UserColumnNames.TranslateObsoleteFieldName(fieldNames[i]);
                }
                return fieldNames.ToArray();
            }
            throw new Exception(TR.Translate("AcIcMg-20", "The schema cannot be empty."));
        }

        /// <summary>
        /// Reads only the template's first row of names; the start row and column range are
        /// discarded for tables.
        /// </summary>
        protected virtual List<string> LoadTemplateForTable(string filename)
        {
            int rowIndex;
            FirstLastColumn firstLastColumn;
            return GeneralLoadTemplate(filename, out rowIndex, out firstLastColumn);
        }

        protected virtual List<string> LoadTemplateForCells(string filename)
        {
            int rowIndex;
            FirstLastColumn firstLastColumn;
            return GeneralLoadTemplate(filename, out rowIndex, out firstLastColumn);
        }

        /// <summary>
        /// Also returns where the template's names sit: rowIndex becomes the number of source rows
        /// to skip and firstLastColumn the column range, both used when the data file is opened.
        /// </summary>
        protected virtual List<string> LoadTemplateForProducts(string filename, out int rowIndex, out FirstLastColumn firstLastColumn)
        {
            return GeneralLoadTemplate(filename, out rowIndex, out firstLastColumn);
        }

        /// <summary>
        /// The base version ignores the separator and readNull and delegates to GeneralReadNextRow.
        /// </summary>
        protected virtual IList GeneralReadNextRowSelectSeparator(out int rowIndex, bool readNull = true, char separator = ';')
        {
            return GeneralReadNextRow(out rowIndex, true);
        }

        /// <summary>
        /// Opens the template file, takes the exchanger's column range, and returns the first
        /// non-null row formatted by ReadAndFormatTemplate, which also refreshes csvFieldSize. A
        /// missing file or an unreadable template gives null. A replacement character throws
        /// NotSupportedException, which is passed on rather than logged away. The exchanger is
        /// always closed, so this must run before the data file is opened.
        /// </summary>
        private List<string> GeneralLoadTemplate(string filename, out int rowIndex, out FirstLastColumn firstLastColumn)
        {
            rowIndex = 0;
            firstLastColumn = null;
            try
            {
                if (string.IsNullOrEmpty(filename))
                    return null;
                if (!File.Exists(filename))
                    return null;
                if (!InitReader(filename))
                    return null;

                firstLastColumn = this.mainExchanger.GetFirstAndLastColumn();
                while (!EndOfSource)
                {
                    IList row = GeneralReadNextRowSelectSeparator(out rowIndex, true, ';');
                    if (row != null)
                    {
                        List<string> template = ReadAndFormatTemplate(ConvertValues(row));
                        if (!CheckEncoding(template))
                        {
                            Log.Write(TR.Translate("AcIcnQ-32", "ConverterBase:: GeneralLoadTemplate invalid encoding"));
                            throw new NotSupportedException(TR.Translate("AcIcoQ-33", "The wrong encoding of a template"));
                        }
                        return template;
                    }
                }
            }
            catch (NotSupportedException)
            {
                // Wrong encoding is the one failure passed to the caller; any other error is
                // logged and the template is treated as absent.
                throw;
            }
            catch (Exception ex)
            {
                Log.Write("ConverterBase::GeneralLoadTemplate failed", ex);
            }
            finally
            {
                DisposeExchanger();
            }
            return null;
        }

        /// <summary>
        /// Set once a products upload is open on the provider. While set, later imports only send a
        /// new schema. EndUploadProducts or ResetUploadProducts close the upload and clear the
        /// flag.
        /// </summary>
        private bool productsUploadBegan = false;

        /// <summary>
        /// Opens a products upload ahead of time so that several product files can be sent into one
        /// upload; each ImportProductsAndUpload then calls InitProductSchema instead of starting
        /// its own.
        /// </summary>
        public void BeginUploadProducts(bool overwriteExisting = true)
        {
            this.storageAccessProvider.BeginUploadProducts(true, overwriteExisting, true);
            this.productsUploadBegan = true;
        }

        /// <summary>
        /// Импорт и выгрузка списка номенклатур
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public void ImportProductsAndUpload(string filePath, bool overwriteExisting = true, List<string> templateFields = null)
        {
            ImportProductsAndUpload(new FilePathWithTemplate(filePath), overwriteExisting, templateFields);
        }

        public void ImportProductsAndUpload(string filePath, bool overwriteExisting = true)
        {
            ImportProductsAndUpload(new FilePathWithTemplate(filePath), overwriteExisting);
        }

        public void ImportProductsAndUpload(FilePathWithTemplate source, bool overwriteExisting = true)
        {
            ImportProductsAndUpload(source, overwriteExisting, null);
        }

        /// <summary>
        /// Uploads one products file. It resolves a template (or uses templateFields), opens the
        /// source after the template's start row, and sends each valid row to the products upload,
        /// starting that upload on the first row if none is open. Rows that are empty or invalid
        /// are counted and reported by number. The products upload is left open, so the caller must
        /// finish with EndUploadProducts or ResetUploadProducts.
        /// </summary>
        public void ImportProductsAndUpload(FilePathWithTemplate source, bool overwriteExisting = true, List<string> templateFields = null)
        {
            bool hasProduct = false;
            try
            {
                WereWarnings = false;
                if (source == null || string.IsNullOrEmpty(source.FilePath))
                {
                    return;
                }
                string upSourceFilePath = source.FilePath;
                string templFilePath = null;
                try
                {
                    // Template order: the first file matching source.Template in the upload
                    // templates folder, then the source's own file name there, then the default
                    // products template name with the source's extension. Errors during this
                    // search are swallowed, and the template is then treated as missing.
                    if (!string.IsNullOrEmpty(source.Template))
                    {
                        var templateFiles = System.IO.Directory.GetFiles(UploadTemplatesFolder, source.Template, System.IO.SearchOption.TopDirectoryOnly);
                        if (templateFiles.Length > 0)
                            templFilePath = templateFiles[0];
                    }
                    if(templFilePath == null)
                    {
                        templFilePath = Path.Combine(this.UploadTemplatesFolder, Path.GetFileName(upSourceFilePath));
                        if (!File.Exists(templFilePath))
                        {
                            templFilePath = Path.Combine(UploadTemplatesFolder, defaultProductsTemplate + Path.GetExtension(upSourceFilePath));
                        }
                    }
                }catch
                {}
                int firstRow = 0;
                FirstLastColumn firstLastColumn = null;
                List<string> fieldNames;
                // Caller-supplied field names replace the template file entirely, and the start
                // row then stays 0.
                if (templateFields != null && templateFields.Count > 0)
                    fieldNames = templateFields;
                else
                    fieldNames = LoadTemplateForProducts(templFilePath, out firstRow, out firstLastColumn);
                if (firstRow < 0)
                    firstRow = 0;
                bool initResult = InitReader(upSourceFilePath, firstRow, firstLastColumn);
                string[] schema = null;
                int incorrectRows = 0;
                int counter = 0;    //Количество полезных строчек файла, обработанных на данный момент
                List<int> notUploaded = new List<int>();    //Номера НЕ!!! выгруженных строк
                // rownum counts every read, skipped rows included, and a reported line number is
                // rownum + 1.
                int rownum = -1;
                if (initResult)
                {
                    int cutRows = 0;
                    rownum++;
                    while (!EndOfSource)
                    {
                        rownum++;
                        int index;
                        // The first firstRow rows (template position) are read and thrown away
                        // before data processing starts.
                        if (cutRows < firstRow)
                        {
                            //Пропускаем строки, соответстующие ценностям переменной firstRow
                            GeneralReadNextRow(out index);
                            cutRows++;
                            continue;
                        }
                        IList pt = GeneralReadNextRow(out index);

                        // Null or empty reads are recorded as not uploaded but do not stop the
                        // loop.
                        if (pt == null || pt.Count == 0)
                        {
                            incorrectRows++;
                            notUploaded.Add(rownum + 1);
                            continue;
                        }

                        if (IsReadedValid(pt))  //Проверка на пусторту строки: нет столбцов, все столбцы пустые, столбцы пустого типа.
                        {
                            if (counter == 0)
                            {
                                var autoGenHeaders = NotReadFirstString || fieldNames == null;
                                schema = CheckAndReturnProductsSchema(fieldNames, fieldNames != null ? null : pt);
                                // If an upload is already open, only the schema of this file is
                                // sent. Otherwise a new upload starts with this converter's
                                // overwrite and name-lookup settings. Either way the flag is left
                                // set for the caller to close.
                                if (this.productsUploadBegan)
                                    this.storageAccessProvider.InitProductSchema(schema, true);
                                else
                                    this.storageAccessProvider.BeginUploadProductsArr(schema, true,
                                          overwriteExisting, this.CreateProductsNameLookup, true);
                                    
                                hasProduct = true;
                                this.productsUploadBegan = true;
                                if (autoGenHeaders)
                                {
                                    counter++;
                                    continue;
                                }
                            }

                            if (!hasProduct)
                                break;

                            //Адекватно обрабатывать строки файла с ненормированным числом полей
                            while (pt.Count > schema.Length && string.IsNullOrEmpty(pt[pt.Count - 1] as string))
                            {
                                // Surplus empty cells at the end are removed: with a 3-field
                                // schema, ["A", "B", "C", "", ""] is sent as ["A", "B", "C"]. A
                                // non-empty extra cell stops the trimming.
                                pt.RemoveAt(pt.Count - 1);
                            }

                            this.storageAccessProvider.FieldSize = csvFieldSize;
                            this.storageAccessProvider.AddProductToUploadArr(this.ConvertValues(pt));
                            if (counter % 10000 == 0 && counter != 0)
                            {
                                OnProgress(1, String.Format(MultiLang.TR.Translate("AcIcfw-31", "Processed {0} lines of the source file"), counter), false);
                            }
                            counter++;
                        }
                        else
                        {
                            incorrectRows++;
                            notUploaded.Add(rownum + 1);
                        }
                    }
                }

                if (hasProduct)
                {
                    OnProgress(1, String.Format(MultiLang.TR.Translate("AcIc6Q-36", "File processed ({0} lines), upload completion started"), counter), false);
                }

                // An invalid row read on the last iteration is dropped from the report. For
                // example, notUploaded [5, 9] with rownum 8 loses the 9, and incorrectRows goes
                // from 2 to 1.
                if (notUploaded.Count > 0 && notUploaded[notUploaded.Count - 1] == rownum + 1)
                {
                    notUploaded.RemoveAt(notUploaded.Count - 1);
                    incorrectRows--;
                }
                // The missing-lines message is the one progress report sent with iserror true.
                if (incorrectRows > 0)
                {
                    OnProgress(1, String.Format(MultiLang.TR.Translate("AcIc6Q-37", " {0} lines of the source file were not processed. Missing lines: {1}"), incorrectRows, String.Join(MultiLang.TR.Translate("AmxuCA-251", ", "), notUploaded.Select(e => e.ToString()).ToArray())), true);
                }
            }
            finally
            {
                DisposeExchanger();
            }
        }

        /// <summary>
        /// Closes an open products upload; the flag is cleared first so a failing close is not
        /// retried. The exchanger is closed whatever happens.
        /// </summary>
        public void EndUploadProducts()
        {
            if (productsUploadBegan)
            {
                productsUploadBegan = false;
                try
                {
                    this.storageAccessProvider.EndUploadProductsArr();
                }
                finally
                {
                    DisposeExchanger();
                }
            }
        }

      /// <summary>
      /// Reset to false at the start of each import method; only subclasses can set it.
      /// </summary>
      public bool WereWarnings { get; protected set; }

        /// <summary>
        /// Like EndUploadProducts, but resets the products upload instead of closing it.
        /// </summary>
        public void ResetUploadProducts()
        {
            if (productsUploadBegan)
            {
                productsUploadBegan = false;
                try
                {
                    this.storageAccessProvider.ResetUploadProductsArr();
                }
                finally
                {
                    DisposeExchanger();
                }
            }
        }

        /// <summary>
        /// Reads users from a file, fills each User through template assignments and completes it
        /// with defaults. Nothing is sent per row: all users are passed to SetUsers in one call
        /// after the file ends, so a failing row means no users are uploaded. The template is
        /// located and loaded exactly as for products.
        /// </summary>
        public void ImportUsersAndUpload(string upSourceFilePath, bool overwriteAllExisting = true)
        {
            bool hasProduct = false;
            WarehouseCollection warehouses = null;
            try
            {
                WereWarnings = false;
                if (string.IsNullOrEmpty(upSourceFilePath))
                {
                    return;
                }
                string templFilePath = Path.Combine(this.UploadTemplatesFolder, Path.GetFileName(upSourceFilePath));
                int firstRow = 0;
                FirstLastColumn firstLastColumn = null;
                // The template's start row is applied by the skip loop below; the reader itself is
                // opened at row 0 with the template's column range.
                List<string> fieldNames = LoadTemplateForProducts(templFilePath, out firstRow, out firstLastColumn);
                if (firstRow < 0)
                    firstRow = 0;
                if (InitReader(upSourceFilePath, 0, firstLastColumn))
                {
                    string[] schema = null;
                    int counter = 0;
                    int cutRows = 0;
                    UserCollection users = new UserCollection();

                    while (!EndOfSource)
                    {
                        int index;
                        if (cutRows < firstRow)
                        {
                            GeneralReadNextRow(out index);
                            cutRows++;
                            continue;
                        }
                        IList pt = GeneralReadNextRow(out index);
                        if (IsReadedValid(pt))
                        {
                            if (counter == 0)
                            {
                                var autoGenHeaders = NotReadFirstString || fieldNames == null;
                                schema = CheckAndReturnUsersSchema(fieldNames, fieldNames != null? null: pt);

                                hasProduct = true;
                                if (autoGenHeaders)
                                {
                                    counter++;
                                    continue;
                                }
                            }

                            if (!hasProduct)
                                break;

                            User user = new User();
                            try
                            {
                                // A conversion error is rethrown with the number of rows counted
                                // so far, a skipped header included, and the original exception as
                                // the inner one.
                                FillObjectByTemplates(user, schema, ConvertValues(pt));
                            }
                            catch (Exception ex)
                            {
                                throw new Exception(string.Format(TR.Translate("AcIc7w-38", "When converting users, an error occurred in the '{0}'line"), counter), ex);
                            }
                            // Encryption runs right after filling, before the defaults below are
                            // applied.
                            user.Encrypt();

                            // A user with no warehouse list gets every warehouse. The list is
                            // fetched at most once per import and shared by all such users.
                            if (string.IsNullOrEmpty(user.WarehouseIdsString))
                            {
                                if (warehouses == null)
                                    warehouses = this.storageAccessProvider.GetWarehouses();
                                if (warehouses != null)
                                {
                                    foreach (Alnotor.Warehouse.Warehouse war in warehouses)
                                    {
                                        user.WarehouseIds.Add(war.Id);
                                    }
                                }
                            }

                            // Missing identity is filled in order: Id from Name, then a new GUID,
                            // then Name from Id. A row with only Name "op1" gets Id "op1", and an
                            // empty row gets a GUID for both.
                            if (string.IsNullOrEmpty(user.Id))
                            {
                                user.Id = user.Name;
                            }
                            if (string.IsNullOrEmpty(user.Id))
                            {
                                user.Id = Guid.NewGuid().ToString();
                            }

                            if (string.IsNullOrEmpty(user.Name))
                            {
                                user.Name = user.Id;
                            }

                            users.Add(user);
                            
                            if (pt.Count - 1 == schema.Length && string.IsNullOrEmpty(pt[pt.Count - 1] as string))
                            { 
                               pt.RemoveAt(pt.Count - 1);
                            }


                            counter++;
                        }
                    }
                    // overwriteAllExisting is passed on to SetUsers.
                    this.storageAccessProvider.SetUsers(users, overwriteAllExisting);
                }
            }
            finally
            {
                DisposeExchanger();
            }
        }


        /// <summary>
        /// Positional template assignment for any object. Each template becomes "Item.&lt;name&gt;
        /// = value" unless it already contains '=', and empty cells are skipped while still
        /// consuming their position. Failures are logged and the next template is tried.
        /// </summary>
        private void FillObjectByTemplates(object obj, string[] templates, IList values)
        {
            Session.ActiveSession.SetWithoutEvent("Item", obj);
            int count = 0;
            foreach (string template in templates)
            {
                if (values.Count <= count)
                    break;
                try
                {
                    object value = values[count];
                    if (value == null || value.ToString() == "")
                        continue;

                    var fieldNameTempalte = template.TrimStart(' ', '{').TrimEnd(' ', '}');

                    if (!fieldNameTempalte.StartsWith("Item."))
                        fieldNameTempalte = "Item." + fieldNameTempalte;

                    if (!fieldNameTempalte.Contains("="))
                        fieldNameTempalte += " = value";

                    Session.ActiveSession.SetWithoutEvent("value", value);

                    Session.ActiveSession.FindTemplateValue(fieldNameTempalte, true);
                    continue;
                }
                catch (Exception ex)
                {
                    Log.Write("ConverterBase::IterateSetExpandableValues: SetField failed", ex);
                    continue;
                }
                finally
                {
                    count++;
                }
            }
        }

        /// <summary>
        /// Reads pallet barcodes from a file, using the cells template logic to find the "Barcode"
        /// column. Each non-empty barcode has its spaces removed and is fitted to the template
        /// width when one is set. All pallets are sent in one SetPallets call after reading, and
        /// never if reading threw.
        /// </summary>
        public void ImportPalletsAndUpload(string sourceFilePath)
        {
            bool hasPallets = false;
            PalletCollection pallets = new PalletCollection();
            try
            {
                WereWarnings = false;
                if (string.IsNullOrEmpty(sourceFilePath))
                {
                    return;
                }
                string templFilePath = Path.Combine(this.UploadTemplatesFolder, Path.GetFileName(sourceFilePath));
                List<string> fieldNames = LoadTemplateForCells(templFilePath);
                if(!InitReader(sourceFilePath))
                    return;

                int barcodeSchemaIndex = -1;
                string tearColTmpl = "Barcode";
                bool firstRow = true;
                while (!EndOfSource)
                {
                    int index;
                    IList pt = GeneralReadNextRow(out index);
                    if (IsReadedValid(pt))
                    {
                        if (firstRow)
                        {
                            var autoGenHeaders = NotReadFirstString || fieldNames == null;
                            // Without a template, the schema built from the first row becomes the
                            // list the barcode column is searched in; with a template, the list
                            // was translated in place by the schema check.
                            string[] schema = CheckAndReturnCellsSchema(fieldNames, fieldNames != null? null : pt);
                            hasPallets = true;
                            if (fieldNames == null)
                                fieldNames = new List<string>(schema);
                            barcodeSchemaIndex = fieldNames.IndexOf(tearColTmpl);
                            if (autoGenHeaders || fieldNames == null)
                            {
                                firstRow = false;
                                continue;
                            }
                        }

                        if (barcodeSchemaIndex >= 0 && pt.Count > barcodeSchemaIndex)
                        {
                            // Example with width 8 from "Barcode[8]": "12 34" becomes "1234" and
                            // then "1234    ", while "1234567890" becomes "12345678".
                            string barcode = this.ConvertValues(pt)[barcodeSchemaIndex] as string;
                            if (barcode != null)
                                barcode = barcode.Replace(" ","");
                            if (!string.IsNullOrEmpty(barcode))
                            {
                                if (this.csvFieldSize.Count > 0 && csvFieldSize.ContainsKey(tearColTmpl))
                                {
                                    int size = csvFieldSize[tearColTmpl];
                                    if (barcode.Length > size)
                                    {
                                        barcode = barcode.Substring(0, size);
                                    }
                                    else
                                    {
                                        barcode = barcode.PadRight(size);
                                    }
                                }
                                var pallet = new Pallet();
                                pallet.Barcode = barcode;
                                pallets.Add(pallet);
                            }
                        }
                    }
                }
            }
            catch
            {
                // Clearing the flag before rethrowing keeps the finally block from uploading a
                // partial pallet list.
                hasPallets = false;
                throw;
            }
            finally
            {
                this.DisposeExchanger();
                if (hasPallets)
                    this.storageAccessProvider.SetPallets(pallets);
            }
        }
        #endregion

        #region Import/Export all data

        public virtual void BeginConvertDocumentsDownload()
        {
        }

        public virtual void EndConvertDocumentsDownload()
        {
        }

        /// <summary>
        /// Returns the name itself when no such file exists; otherwise it appends 1, 2, … before
        /// the extension until a free name is found. With "out.csv" and "out1.csv" present, it
        /// returns "out2.csv".
        /// </summary>
        public string GetNewIncFileName(string fileName)
        {
            if (!File.Exists(fileName))
                return fileName;
            var dir = Path.GetDirectoryName(fileName);
            var name = Path.GetFileNameWithoutExtension(fileName);
            var ext = Path.GetExtension(fileName);
            int fileCounter = 0;
            string newFileName;
            do
            {
                fileCounter++;
                newFileName = Path.Combine(dir, name + fileCounter.ToString() + ext);
            }
            while (File.Exists(newFileName));
            return newFileName;
        }

        /// <summary>
        /// Returns the path the source would have inside a sibling folder named DirName. It creates
        /// the folder and deletes any file already at that path. For ForGoodBad, a source sitting
        /// in a folder named "Temp" (any case) uses Temp's parent, so "C:\in\Temp\a.csv" goes to
        /// "C:\in\Good\a.csv".
        /// </summary>
        private string getNewFileName(string sourceFilePath, string DirName, bool ForGoodBad = false)
        {
            string first = Path.GetDirectoryName(sourceFilePath);
            string newDir = Path.Combine(first, DirName);
            if (ForGoodBad)
            {
                System.IO.DirectoryInfo tempDirInfo = new System.IO.DirectoryInfo(first);
                if (tempDirInfo.Name.ToUpper() == "TEMP")
                    newDir = Path.Combine(tempDirInfo.Parent.FullName, DirName);
            }
            if (!System.IO.Directory.Exists(newDir))
            {
                System.IO.Directory.CreateDirectory(newDir);
            }
            string newFilePath = Path.Combine(newDir, Path.GetFileName(sourceFilePath));
            if (File.Exists(newFilePath))
            {
                File.Delete(newFilePath);
            }
            return newFilePath;
        }

        /// <summary>
        /// Moves or copies a processed source into "Good" or "Bad" when IsGoodBad is set. A failure
        /// is logged, and it is rethrown only for the good case, so a failed move to Bad does not
        /// hide the original import error.
        /// </summary>
        public void MoveIsGoodBad(bool IsGood, string sourceFilePath, bool move = true)
        {
            if (!IsGoodBad)
                return;
            try
            {
                string newFilePath = getNewFileName(sourceFilePath, IsGood ? "Good" : "Bad", true);

                if (move)
                {
                    File.Move(sourceFilePath, newFilePath);
                }
                else
                {
                    File.Copy(sourceFilePath, newFilePath, true);
                }
            }
            catch (System.Exception ex)
            {
                Log.Write("MoveIsGoodBad ", ex);
                if (IsGood)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Moves the source into a "Temp" folder beside it and updates the caller's path on
        /// success. Returns true without moving when IsGoodBad is off, and false if the move fails,
        /// leaving the path unchanged.
        /// </summary>
        public bool MoveToTemp(ref string sourceFilePath)
        {
            try
            {
                if (!IsGoodBad)
                    return true;
                string newFilePath = getNewFileName(sourceFilePath, "Temp");

                File.Move(sourceFilePath, newFilePath);
                sourceFilePath = newFilePath;
                return true;
            }
            catch (System.Exception ex)
            {
                Log.Write("MoveToTemp ", ex);
                return false;
            }
        }

        public void ImportDocumentAndUpload(string sourceName)
        {
            this.ImportDocument(sourceName);
        }

        protected virtual Document ConvertDocumentForUpload(string file, DocumentType docType, IDocumentImportProcessor extProcessor)
        {
            return null;
        }

        /// <summary>
        /// Turns a wildcard mask into an anchored, case-insensitive regex: "Inv_*.csv" becomes
        /// "^Inv_.*[.]csv$", so "inv_01.CSV" fits and "inv_01.csv.bak" does not.
        /// </summary>
        private static bool FitsMask(string fileName, string fileMask)
        {
            System.Text.RegularExpressions.Regex mask = new System.Text.RegularExpressions.Regex(
                "^" + fileMask.Replace(".", "[.]").Replace("*", ".*").Replace("?", ".") + "$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return mask.IsMatch(fileName);
        }

        /// <summary>
        /// File masks from "DocAlias_&lt;type&gt;" settings paired with their document types in
        /// settings order; loaded on first use.
        /// </summary>
        private List<KeyValuePair<DocumentType, string>> DocumentTypeTemplate;
        private const string documentTypePreffics = "DocAlias_";

        private DocumentType GetDocumentTypeForTemplate(string fileName)
        {
            if (DocumentTypeTemplate == null)
                LoadMapingTemplateDocumentType();
            foreach (var map in DocumentTypeTemplate)
            {
                if (FitsMask(fileName, map.Value))
                    return map.Key;
            }
            return null;
        }

        /// <summary>
        /// The list is created before the configuration check, so without settings it stays empty
        /// and is not reloaded on later lookups.
        /// </summary>
        private void LoadMapingTemplateDocumentType()
        {
            DocumentTypeTemplate = new List<KeyValuePair<DocumentType, string>>();

            if (Configuration == null || Configuration.AppSettings == null)
                return;
            var appsettings = Configuration.AppSettings;
            foreach (var key0 in appsettings.Keys)
            {
                string key = key0 as string;
                if (!string.IsNullOrEmpty(key) && key.StartsWith(documentTypePreffics, StringComparison.CurrentCultureIgnoreCase))
                {
                    var documentTypeAlias = key.Remove(0, documentTypePreffics.Length);
                    var documentType = GetDocumentTypeForName(documentTypeAlias);
                    if (documentType != null)
                    {
                        var mask = appsettings[key];
                        DocumentTypeTemplate.Add(new KeyValuePair<DocumentType, string>(documentType, mask)); 
                    }
                }
            }
            
        }

        /// <summary>
        /// First type whose Name, Alias or Uni equals the name, ignoring case, in provider order;
        /// null when none does.
        /// </summary>
        private DocumentType GetDocumentTypeForName(string docTypeName)
        {
            var docTypes = GetDocumentTypes();
            if (docTypes != null)
            {
                foreach (DocumentType dtFromList in docTypes)
                {
                    if (docTypeName.Equals(dtFromList.Name, StringComparison.CurrentCultureIgnoreCase) ||
                        docTypeName.Equals(dtFromList.Alias, StringComparison.CurrentCultureIgnoreCase) ||
                        docTypeName.Equals(dtFromList.Uni, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return dtFromList;
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Picks the type whose name, alias or Uni appears in the file name, preferring the longest
        /// match. With types "Order" and "OrderReturn", "orderreturn_15" picks "OrderReturn" (11
        /// characters over 5). Equal lengths keep the earlier type, and empty strings never win
        /// because their length is not greater than 0.
        /// </summary>
        private DocumentType GetDocumentTypeForFileName(string fileName)
        {
            DocumentType docType = null;
            int bestMatch = 0;
            var docTypes = GetDocumentTypes();
            if (docTypes != null)
            {
                foreach (DocumentType dtFromList in docTypes)
                {
                    var _Alias = dtFromList.Alias.ToLower();
                    // An alias is cut at '<' when '<' is not its first character, so a text after
                    // that marker is not matched against file names.
                    int removeAt = _Alias.IndexOf('<');
                    if ( removeAt > 0)
                    {
                        _Alias = _Alias.Remove(removeAt);
                        _Alias = _Alias.Trim();
                    }
                    if (fileName.ToLower().Contains(dtFromList.Name.ToLower()) && dtFromList.Name.Length > bestMatch)
                    {
                        docType = dtFromList;
                        bestMatch = dtFromList.Name.Length;
                    }
                    if (fileName.ToLower().Contains(_Alias) && _Alias.Length > bestMatch)
                    {
                        docType = dtFromList;
                        bestMatch = _Alias.Length;
                    }
                    if (fileName.ToLower().Contains(dtFromList.Uni.ToLower()) && dtFromList.Uni.Length > bestMatch)
                    {
                        docType = dtFromList;
                        bestMatch = dtFromList.Uni.Length;
                    }
                }
            }
            return docType;
        }

        /// <summary>
        /// Looks for "&lt;type name&gt;&lt;source ext&gt;" in the upload templates folder, then the
        /// generic document template under either of its names with the format extension. If
        /// neither exists and the source extension differs from the format's, it searches again
        /// with the format extension. The second search ends because the extensions then match, and
        /// it may return a path that does not exist.
        /// </summary>
        private string FindUploadFormatFile(DocumentType docType, string ext)
        {
            var filename = Path.Combine(this.UploadTemplatesFolder, docType.Name + ext);
            if(!File.Exists(filename))
            {
                filename = ExchangeHelper.FileSwitcher(this.UploadTemplatesFolder, "Document" + this.GetExtension(), "Документ" + this.GetExtension());
            }
            if (!File.Exists(filename) && 
                !this.GetExtension().Equals(ext, StringComparison.CurrentCultureIgnoreCase))
            {
                return FindUploadFormatFile(docType, this.GetExtension());
            }
            return filename;
        }


        /// <summary>
        /// Импорт документа
        /// </summary>
        /// <param name="file"></param>
        protected virtual void ImportDocument(string file)
        {
            // Imports a file whose document type is found from its name.
            ImportDocument(file, null);
        }

        /// <summary>
        /// Imports one document and uploads it. The type is resolved (given, or from the file name,
        /// then from DocAlias masks) and a template is loaded. The document is then produced by the
        /// importer, by ConvertDocumentForUpload or by ReadSourceDocument, in that order of
        /// preference. Defaults for warehouse, id, name and appointment are filled in before
        /// upload. The special name "external_data" needs no file on disk.
        /// </summary>
        public virtual void ImportDocument(string file, DocumentType documentType)
        {
            WereWarnings = false;
            if (!File.Exists(file) && file != "external_data")
            {
                return;
            }
            try
            {
                string fileName = file != "external_data" ? System.IO.Path.GetFileNameWithoutExtension(file) : null;
                DocumentType docType;
                if(documentType == null)
                {
                    fileName = System.IO.Path.GetFileNameWithoutExtension(file);
                    // Type detection by name substring comes first; the configured file masks are
                    // only a fallback.
                    docType = GetDocumentTypeForFileName(fileName);
                    if (docType == null)
                        docType = GetDocumentTypeForTemplate(System.IO.Path.GetFileName(file));
                    if (docType == null)
                    {
                        throw new Exception(string.Format(TR.Translate("AcIc_A-39", "Document type not found for '{0}'file"), fileName));
                    }
                }
                else
                {
                    docType = documentType;
                }

                // The template is loaded before the source is opened, because loading it closes
                // mainExchanger.
                var templFilePath = FindUploadFormatFile(docType, System.IO.Path.GetExtension(file));
                DocumentTemplateInfo docTemplate = LoadDocTemplate(templFilePath);
                // Formats other than ".csv" can work without a template file and get an empty one
                // named after the path; a CSV import without a readable template fails.
                if (docTemplate == null && this.GetExtension() != ".csv")
                {
                    docTemplate = new DocumentTemplateInfo(Path.GetFileNameWithoutExtension(templFilePath));
                }

                if (docTemplate == null)
                {
                    throw new LoaodTemplateException(string.Format(TR.Translate("AcIc_Q-40", "Couldn't read the '{0}'template file"), templFilePath));
                }

                if (!CheckEncoding(docTemplate))
                {
                    throw new LoaodTemplateException(TR.Translate("AcIcVg-27", "Invalid encoding of the document template file"));
                }

                Document doc = null;

                // The importer is resolved per type from "<UploadTemplatesFolder>\<type name>.cs"
                // and cached. Returning false from OnPreImport cancels the import without
                // uploading anything.
                var docImporter = this.GetDocImporter(docType);
                if (docImporter != null)
                {
                    if (docImporter is IProcessorParams)
                    {
                        (docImporter as IProcessorParams).ConvertFolder = uploadFolder;
                        (docImporter as IProcessorParams).TemplatesFolder = this.UploadTemplatesFolder;
                        (docImporter as IProcessorParams).FilePath = file;
                        (docImporter as IProcessorParams).DocTemplate = docTemplate;
                    }

                    if (!docImporter.OnPreImport(this.storageAccessProvider, docType))
                        return;

                    if (docImporter.IsImportFullDocument)
                    {
                        doc = docImporter.ImportDocFull(docType, fileName, uploadFolder, UploadTemplatesFolder);
                    }
                }
                
                if(doc == null)
                    doc = ConvertDocumentForUpload(file, docType, docImporter);

                // Only when no importer or subclass produced a document is it read from the file
                // with the template. A source that cannot be opened leaves an empty document,
                // which is still uploaded.
                if (doc == null)
                {
                    doc = new Document();
                    doc.CreateDate = DateTime.Now;
                    doc.DocumentTypeName = docType.Name;
                    doc.Appointment = "";
                    if (InitReader(file))
                    {
                        ReadSourceDocument(docType, docImporter, docTemplate, ref doc);
                        if (docImporter != null)
                        {
                            docImporter.OnPostImport(docType, doc);
                        }
                    }
                }
                if (doc == null)
                {
                    return;
                }
                // The type name is forced to the resolved type even if the importer set a
                // different one.
                doc.DocumentTypeName = docType.Name;
                PostProcessDocument(fileName, doc);
                PostProcessAppointments(doc);
                this.storageAccessProvider.UploadDocument(doc);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                DisposeExchanger();
            }
        }

      /// <summary>
      /// Fills an empty appointment for auto-appointed, non-server documents. If exactly one
      /// administrator or operator exists, the document is appointed to that user. Otherwise
      /// auto-appointment is turned off when the document has a barcode and its type selects
      /// documents by barcode or checks server barcodes, or when the type lists server documents.
      /// In any other case the document is left as it is.
      /// </summary>
      private static void PostProcessAppointments(Document theDoc)
      {
          if (!string.IsNullOrEmpty(theDoc.Appointment) ||
              !theDoc.AutoAppointed ||
              theDoc.ServerHosted)
              return;

            var goodUsers = getGoodUsers(goodRoles);

            if (goodUsers.Count == 1)
            {
               theDoc.Appointment = goodUsers.First().Id;
            }
            else if ((!string.IsNullOrEmpty(theDoc.Barcode) && 
                     (theDoc.DocumentType.BarcodeDocumentSelection || theDoc.DocumentType.CheckServerBarcodes))
                     || theDoc.DocumentType.ShowDocumentsFromServerInList)
            {
                theDoc.AutoAppointed = false;
            }
      }

      /// <summary>
      /// Roles whose users can receive automatic appointments.
      /// </summary>
      static RoleUserGroup[] goodRoles = new RoleUserGroup[] { RoleUserGroup.Administrator, RoleUserGroup.Operator };
		  
      /// <summary>
      /// Each user's role comes from the group named by user.GroupName. A user whose group is not
      /// found counts as a storekeeper and is never selected. The set keeps each user once.
      /// </summary>
      private static HashSet<User> getGoodUsers(RoleUserGroup[] goodRoles)
      {
            var goodUsers = new HashSet<User>();
            foreach (User user in Alnotor.Warehouse.Environment.Instance.Users)
            {
                foreach (var role in goodRoles)
                {
                    RoleUserGroup userRole = RoleUserGroup.Storekeeper;
                    var group = Alnotor.Warehouse.Environment.Instance.Groups.FindByName(user.GroupName);
                    if (group != null)
                        userRole = group.Role;
                    if (userRole == role)
                        goodUsers.Add(user);
                }
            }
            return goodUsers;
      }

      /// <summary>
      /// Completes an imported document before upload. The only warehouse is used when none is
      /// given; several warehouses, or none, throw. A missing Id gets a GUID, a missing Name gets
      /// the source file name without extension, and declared lines fill their virtual product and
      /// packing fields.
      /// </summary>
      private void PostProcessDocument(string fileName, Document doc)
        {
            if (string.IsNullOrEmpty(doc.WarehouseId))
            {
                var warehouses = this.storageAccessProvider.GetWarehouses();
                if (warehouses != null)
                {
                    if (warehouses.Count == 1)
                    {
                        doc.WarehouseId = warehouses[0].Id;
                    }
                    else
                    {
                        throw new Exception(TR.Translate("AcIdAA-41", "There is no warehouse ID in the uploaded data if there are multiple warehouses in the configuration. You need to specify a specific warehouse."));
                    }
                }
            }
            if (string.IsNullOrEmpty(doc.Id))
            {
                doc.Id = Guid.NewGuid().ToString();
            }

            if (string.IsNullOrEmpty(doc.Name))
            {
                doc.Name = fileName;
            }

            foreach (object obj in doc.DeclaredItems)
            {
                ((DocumentItem)obj).FillByVirtualProductPackingFields(false);
            }
        }

        /// <summary>
        /// Resolves and caches the export processor for a type from
        /// "&lt;DownloadTemplatesFolder&gt;\&lt;type name&gt;.cs"; a type without a processor is
        /// cached as null.
        /// </summary>
        protected virtual IDocumentExportProcessor GetDocExporter(DocumentType docType)
        {
            IDocumentExportProcessor docExpProc = null;
            if (!this.DocumentExporters.TryGetValue(docType.Name, out docExpProc))
            {
                if (docExpProc == null)
                {
                    string processorFile = Path.Combine(this.DownloadTemplatesFolder, docType.Name + ".cs");
                    docExpProc = this.GetDocExporter(processorFile);
                }
                this.DocumentExporters.Add(docType.Name, docExpProc);
            }
            return docExpProc;
        }

        /// <summary>
        /// Import counterpart of GetDocExporter, using the upload templates folder.
        /// </summary>
        protected IDocumentImportProcessor GetDocImporter(DocumentType docType)
        {
            IDocumentImportProcessor docExpProc = null;
            if (!this.DocumentImporters.TryGetValue(docType.Name, out docExpProc))
            {
                if (docExpProc == null)
                {
                    string processorFile = Path.Combine(this.UploadTemplatesFolder, docType.Name + ".cs");
                    docExpProc = this.GetDocImporter(processorFile);
                }
                this.DocumentImporters.Add(docType.Name, docExpProc);
            }
            return docExpProc;
        }

        /// <summary>
        /// Reads "incorrectRowBehavior" from configuration. Enum.IsDefined matches names exactly,
        /// including case, so anything else falls back to error, as does a missing setting or a
        /// parse failure.
        /// </summary>
        protected IncorrectRowBehaviorEnum GetIncorrectRowBehavior()
        {
            IncorrectRowBehaviorEnum incorrectRowBehavior = IncorrectRowBehaviorEnum.error;
            if (this.Configuration != null && !string.IsNullOrEmpty(Configuration.AppSettings["incorrectRowBehavior"]))
            {
                try
                {
                    string incorBehavString = Configuration.AppSettings["incorrectRowBehavior"];
                    if (Enum.IsDefined(typeof(IncorrectRowBehaviorEnum), incorBehavString))
                    {
                        incorrectRowBehavior = (IncorrectRowBehaviorEnum)Enum.Parse(typeof(IncorrectRowBehaviorEnum), incorBehavString);
                    }
                }
                catch (Exception ex)
                {
                    Log.Write("GetIncorrectRowBehavior()", ex);
                    return IncorrectRowBehaviorEnum.error;
                }
            }
            return incorrectRowBehavior;
        }

        /// <summary>
        /// Alternative file names for the cells reference file, tried in order and separated by
        /// '|'.
        /// </summary>
        protected const string cellsBookName = "Места хранения|cells|Ячейки";

        protected const string productsBookName = "Номенклатура|products|Товары";
        protected const string TABLE_CURRENTITEMS_SECTION = "CurrentItems";
        protected const string usersBookName = "Пользователи|users";

        /// <summary>
        /// Iterator state for GetTableFilename: the files of the current table with a handed-out
        /// flag, whether the default file was already returned, and which table the state belongs
        /// to.
        /// </summary>
        private Dictionary<string, bool> tableFiles;
        private bool lastFileSent;
        private string lastTableName = string.Empty;

        #endregion
        #region IDisposable Members
        /// <summary>
        /// освобождает неуправляемые ресурсы
        /// </summary>
        public void Dispose()
        {
            // Suppresses finalization because the cleanup has already run.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Освобождает ресурсы
        /// </summary>
        /// <param name="isDisposing"></param>
        private void Dispose(bool isDisposing)
        {
            // Drops the provider and the table processor cache; later calls that reach the
            // provider will fail.
            storageAccessProvider = null;
            if (this.tableProcessors != null)
            {
                this.tableProcessors.Clear();
                this.tableProcessors = null;
            }
        }
        #endregion
    }
}
