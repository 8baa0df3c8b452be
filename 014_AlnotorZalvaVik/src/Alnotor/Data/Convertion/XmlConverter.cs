using System.Collections;
using System.IO;
using Alnotor.DataCollection.Xml;
using Alnotor.Warehouse;
using Alnotor.ZalvaVik;

namespace Alnotor.Data.Convertion
{
    /// <summary>
    /// Обмен документами в формате XML сериализатора платформы: документ - один файл .xml.
    /// Справочники в XML не загружаются (файлов справочников с этим расширением нет).
    /// </summary>
    public class XmlConverter : ConverterBase
    {
        public XmlConverter(IStorageAccessProvider exchangeProvider)
            : base(exchangeProvider)
        {
        }

        public override string GetExtension()
        {
            return ".xml";
        }

        public override void ExportDocument(Document doc)
        {
            ExportObject(doc, GetDocumentName(doc));
        }

        public override void ExportObject(object obj, string fileName)
        {
            if (obj == null)
                return;
            Directory.CreateDirectory(this.downloadFolder);
            string path = Path.Combine(this.downloadFolder, fileName + GetExtension());
            if (File.Exists(path) && !OverwriteOutputFiles)
                path = GetNewIncFileName(path);
            new XmlSerializer().Serialize(obj, path);
        }

        protected override Document ConvertDocumentForUpload(string file, DocumentType docType, IDocumentImportProcessor processor)
        {
            return new XmlSerializer().DeserializeFile(file) as Document;
        }

        protected override void WriteSectionHeader(DocumentTemplateSectionInfo section, bool writeHeader = true, bool writeFields = true)
        {
        }

        protected override void WriteDocElements(DocumentTemplateSectionInfo section, object value)
        {
        }

        protected override void ReadSourceDocument(DocumentType docType, IDocumentImportProcessor docImporter, DocumentTemplateInfo docTemplate, ref Document doc)
        {
        }

        protected override IDataProvider CreateExchanger()
        {
            return null;
        }
    }
}
