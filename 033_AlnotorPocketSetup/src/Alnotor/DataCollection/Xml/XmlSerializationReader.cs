namespace Alnotor.DataCollection.Xml
{
    /// <summary>
    /// Читатель по умолчанию: папка для временных файлов при чтении.
    /// </summary>
    public class XmlSerializationReader
    {
        public XmlSerializationReader(string tempPath)
        {
            TempPath = tempPath;
        }

        public string TempPath { get; private set; }
    }
}
