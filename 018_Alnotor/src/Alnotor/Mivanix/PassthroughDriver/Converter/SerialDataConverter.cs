/*
 * Converter that takes its input rows from DataBrocker, or from a text file, instead of a regular
 * exchange source, and hands output rows to the DataReciever callback. Create sets up a
 * Synchronizer in a static field, selects the application folder and builds the converter over a
 * COM-based storage provider. InitReader either opens a file for line-by-line reads or accepts the
 * "external_data" marker. GeneralReadNextRow and ReadSourceDocument block on
 * DataBrocker.GetDataLine until it returns null, which ends the source. Template files are looked
 * up first under DOSTUP\Templates and then under EasySwitch\Templates. SerialExchanger is a stub
 * provider that accepts every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alnotor.ZalvaVik;
using Alnotor.Warehouse;
using Alnotor.DataCollection.DataAccess;
using System.Runtime.InteropServices;
using System.IO;

namespace Alnotor.Mivanix.PassthroughDriver.Converter
{
    [ComVisible(false)]
    public class SerialDataConverter : ConverterBase
    {
        private static string TEMPLATES_FOLDER_NAME = @"DOSTUP\Templates";
        private static string TEMPLATES_FOLDER_NAME_OLD = @"EasySwitch\Templates";
        private bool endOfSource;
        private string baseFolder;
// ReSharper disable once NotAccessedField.Local
        private SerialExchanger ex;

        public static Synchronizer synchronizer;
        /// <summary>
        /// Each call replaces the static synchronizer, so all converters share the most recently
        /// created one.
        /// </summary>
        public static SerialDataConverter Create(string AppId)
        {
            synchronizer = new Synchronizer();
            var app = new SynchronizerConfigurer().SelectSyncingApplication(synchronizer, AppId, "\\");
            return new SerialDataConverter(new ComBasedStorageAccessProvider(synchronizer.Connector), app.Folder);
        }

        public string BaseFolder
        {
            get
            {
                return baseFolder;
            }
        }

        /// <summary>
        /// A null argument means the converter's own baseFolder. The new folder's
        /// tableTransform.xml wins when it exists, then the old folder's. For example, with only
        /// "D:\Data\EasySwitch\Templates\tableTransform.xml" present, that path is returned.
        /// </summary>
        public string getSerializationFilename(string _baseFolder = null)
        {
            if (_baseFolder == null)
            {
                _baseFolder = baseFolder;
            }

            string basefilepath = Path.Combine(_baseFolder, TEMPLATES_FOLDER_NAME);
            if (Directory.Exists(basefilepath))
            {
                string newfilename = Path.Combine(basefilepath, "tableTransform.xml");
                if (File.Exists(newfilename))
                {
                    return newfilename;
                }
            }
            string oldPath = Path.Combine(_baseFolder, TEMPLATES_FOLDER_NAME_OLD);
            if (Directory.Exists(oldPath))
            {
                string oldfilename = Path.Combine(oldPath, "tableTransform.xml");
                if (File.Exists(oldfilename))
                {
                    return oldfilename;
                }
            }
            // If neither file exists, the path in the new folder is returned even though it does
            // not exist yet.
            return Path.Combine(basefilepath, "tableTransform.xml");
        }

        public SerialDataConverter(IStorageAccessProvider storageAccessProvider, string folder)
            : base(storageAccessProvider)
        {
            this.baseFolder = folder;
            this.downloadFolder = "";
            this.DownloadTemplatesFolder = Path.Combine(folder, Path.Combine(TEMPLATES_FOLDER_NAME, "Download"));
            this.UploadTemplatesFolder = Path.Combine(folder, Path.Combine(TEMPLATES_FOLDER_NAME, "Upload"));
        }

        protected override bool EndOfSource
        {
            get
            {
                return endOfSource;
            }
        }

        public override string GetExtension()
        {
            return ".csv";
        }
// ReSharper disable once MethodOverloadWithOptionalParameter
        protected override IDataProvider CreateExchanger()
        {
            ex = new SerialExchanger();
            return ex;
        }
        StreamReader file;
// ReSharper disable once MethodOverloadWithOptionalParameter
        protected override bool InitReader(string filename, int firstRow = 0, FirstLastColumn firstLastColumn = null)
        {
            // "external_data" opens no file, so the rows come through DataBrocker instead.
            if (filename == "external_data")
            {
                endOfSource = false;
                Log.Write("INITREADER EXTERNAL DATA");
                return true;
            }
            try
            {
                file = new StreamReader(filename);
                endOfSource = false;
                Log.Write("INITREADER");
                return true;
            }
            catch
            {
                // An unopenable file marks the source as finished, and false tells the base class
                // that initialization failed.
                endOfSource = true;
                return false;
            }
        }
// ReSharper disable once MethodOverloadWithOptionalParameter
        protected override object ReadNextExchangerRawData(bool readNull = true)
        {
            // Each call returns one line. At end of file the null line is returned and endOfSource
            // is set.
            if (file != null)
            {
                Log.Write("RAWDATA local");
                string s = file.ReadLine();
                if (s == null)
                    endOfSource = true;

                return s;
            }
            Log.Write("RAWDATA base");
            return base.ReadNextExchangerRawData();
        }

        /// <summary>
        /// Nulling the reader makes later raw reads fall back to the base class.
        /// </summary>
        protected override void DisposeExchanger()
        {
            if (file != null)
                file.Close();
            file = null;
        }

        /// <summary>
        /// Counts rows across calls; nothing in this class resets it.
        /// </summary>
        int internalRowIndex = 0;

        protected override IList GeneralReadNextRow(out int rowIndex, bool readNull = true)
        {
            // The index is taken before waiting, so a null row also uses up an index.
            rowIndex = internalRowIndex++;
            try
            {
                Log.Write(MultiLang.TR.Translate("AWXlfQ-42","----waiting for data line"));
                var ret = DataBrocker.GetDataLine();
                Log.Write(string.Format(MultiLang.TR.Translate("AWXlew-41","----got data line  {0: string.Join(\",\", (List<string>)ret))}"),ret==null?"null": string.Join(",", (List<string>)ret)));
                // A null row (abort, timeout or broker error) ends the source and resets the
                // broker so a later session starts clean.
                if (ret == null)
                {
                    endOfSource = true;
                    DataBrocker.Reset();
                }
                return ret;
            }
            catch (Exception ex)
            {
                Log.Write(MultiLang.TR.Translate("AWXlbw-39","error in GeneralReadNextRow"));
                Log.Write(ex);
                return null;
            }
        }

        protected override void ReadSourceDocument(DocumentType docType, IDocumentImportProcessor docImporter, DocumentTemplateInfo docTemplate, ref Document doc)
        {
            DocumentItemCollection coll;
            // Rows go to CurrentItems when the template's first section is the current-items
            // section, and to DeclaredItems otherwise.
            if (docTemplate.Sections.First().Name == TABLE_CURRENTITEMS_SECTION)
                coll = doc.CurrentItems;
            else
                coll = doc.DeclaredItems;
            // The first section whose name contains "items", in any case, supplies the column
            // layout. Without one, nothing is imported.
            var secti = docTemplate.Sections.Where(sect => sect.Name.ToLower().Contains("items")).FirstOrDefault();
            if (secti == null)
                return;
            IList topla = new List<string>();
            // Each broker row becomes one new document item, and the loop ends only when
            // GetDataLine returns null.
            while ((topla = DataBrocker.GetDataLine()) != null)
            {
                DocumentItem itm = (DocumentItem)coll.AddNew();
                // Values map to template items by position, and extras on either side are ignored.
                // For example, 3 values against 5 template items set 3 fields.
                for (int i = 0; i < topla.Count && i < secti.Items.Count; i++)
                {
                    // "{Item.ProductBarcode}" becomes the field name "ProductBarcode".
                    string docfieldname = secti.Items[i].OriginalNameValue.Replace("{", "").Replace("}", "").Replace("Item.", "");
                    itm.SetField(docfieldname, topla[i]);
                }
            }
        }

        /// <summary>
        /// Only IList values reach DataReciever. Other values, or any value when no receiver is
        /// set, are logged and dropped.
        /// </summary>
        protected override void WriteDocElements(DocumentTemplateSectionInfo section, object value)
        {
            if (DataReciever != null)
            {
                if (value is IList)
                    DataReciever((IList)value);
                else
                    Log.Write(MultiLang.TR.Translate("AWXlbA-38","value is not IList"));
            }
                else
                Log.Write(MultiLang.TR.Translate("AWXlaQ-37","No DataReciever set"));
        }

        public Action<IList> DataReciever { get; set; }

        /// <summary>
        /// No header is written, since output goes to the callback as lists.
        /// </summary>
        protected override void WriteSectionHeader(DocumentTemplateSectionInfo section, bool writeHeader = true, bool writeFields = true)
        {
            Log.Write(MultiLang.TR.Translate("AWXlXQ-36","Section header"));
        }

        /// <summary>
        /// One current-items section with five columns in order: barcode, current quantity, product
        /// name, price and series.
        /// </summary>
        protected override DocumentTemplateInfo CreateDefaultDownloadTemplate(DocumentType docType)
        {
            DocumentTemplateInfo resatz = new DocumentTemplateInfo("test");
            DocumentTemplateSectionInfo sectaesty = new DocumentTemplateSectionInfo(TABLE_CURRENTITEMS_SECTION);
            DocumentTemplateItemInfo itmi = new DocumentTemplateItemInfo(sectaesty, "Item.ProductBarcode");
            sectaesty.Items.Add(itmi);
            itmi = new DocumentTemplateItemInfo(sectaesty, "Item.CurrentQuantity");
            sectaesty.Items.Add(itmi);
            itmi = new DocumentTemplateItemInfo(sectaesty, "Item.ИмяТовара");
            sectaesty.Items.Add(itmi);
            itmi = new DocumentTemplateItemInfo(sectaesty, "Item.Цена");
            sectaesty.Items.Add(itmi);
            itmi = new DocumentTemplateItemInfo(sectaesty, "Item.Серия");
            sectaesty.Items.Add(itmi);
            resatz.Sections.Add(sectaesty);
            return resatz;
        }
    }

    /// <summary>
    /// Stub provider: it supports both directions, has the id "mivanix", always initializes and
    /// resets successfully, returns no data, and only logs what is sent.
    /// </summary>
    [ComVisible(false)]
    class SerialExchanger : IDataProvider
    {
        #region IDataProvider Members

        public bool IsInited { get; set; }

        public int LastDataPosition { get; set; }

        public ExchangeDirection Direction
        {
            get { return ExchangeDirection.Both; }
        }

        public string Id
        {
            get { return "mivanix"; }
        }

        public void CloseExchange()
        {
            IsInited = false;
        }


        public void Dispose()
        {
        }

        public FirstLastColumn GetFirstAndLastColumn()
        {
            return null;
        }

        /// <summary>
        /// The arguments are ignored, and the exchange is always marked as initialized.
        /// </summary>
        public bool InitExchange(string initializationString, ExchangeDirection direction, int firstRow = 0, FirstLastColumn firstLastColumn = null)
        {
            IsInited = true;
            return true;
        }

        public bool ResetExchange() { return true; }

        public object RetrieveData(params object[] paramenters)
        {
            return null;
        }

        /// <summary>
        /// The data and parameters are only logged, and success is always reported.
        /// </summary>
        public bool SendData(object data, params object[] parameters)
        {
            Log.Write(string.Format(MultiLang.TR.Translate("AWXfpQ-35","SEND DATA:{0}, {1}"), data,string.Join(",", parameters)));
            return true;
        }

        #endregion
    }
}
