/*
 * Holds one table's index and rows, and parses table file names into a table index and document
 * id. The index starts at -1, the same value Reset restores.
 */
using System.IO;
using Alnotor.Warehouse;

namespace Alnotor.Connectivity.CloudLite
{
    public class TableInfo
    {
        public int TableIndex
        {
            get { return _tableIndex; }
            set { _tableIndex = value; }

        }

        public RowCollection Rows
        {
            get { return _rows; }
            set { _rows = value; }
        }

        public void Save(string docGuid, string outputFolderName)
        {
        }

        private void Reset()
        {
            _tableIndex = -1;
            _rows.Clear();
        }

        /// <summary>
        /// Strips the directory and extension first. For "docline3_abc.xml" the name becomes
        /// "docline3_abc", the underscore is at 8, docGuid is "abc", and the text from 7 to the
        /// underscore, "3", gives index 3. For "sprdat12" the text after the six-letter prefix
        /// gives 12 and docGuid stays empty. Any other prefix returns false.
        /// </summary>
        private bool ParseTableFileName(string fileName, ref int tableIdx, ref string docGuid)
        {
            TableIndex = -1;
            docGuid = "";
            fileName = Path.GetFileNameWithoutExtension(fileName);
            if (fileName.StartsWith("dochead") || fileName.StartsWith("docline"))
            {
                int pos = fileName.IndexOf('_');
                if (pos < 0)
                    return false;
                docGuid = fileName.Substring(pos + 1);
                // Both prefixes are seven characters long. int.Parse throws when the text between
                // prefix and underscore is empty or not numeric, as in "dochead_x".
                tableIdx = int.Parse(fileName.Substring(7, pos - 7));
            }
            else if (fileName.StartsWith("sprdat"))
            {
                tableIdx = int.Parse(fileName.Substring(6));
            }
            else
            {
                return false;
            }
            return true;
        }

        private int _tableIndex = -1;
        private RowCollection _rows = new RowCollection();
    }
}
