using System;
using System.IO;

namespace Alnotor.Diagnostics
{
    public class ProductIndexData
    {
        static ProductIndexData _instance;
        static string _indexFileName;

        StreamReader _sr;
        int _wraps;

        public static ProductIndexData Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProductIndexData();
                }

                return _instance;
            }
        }

        private ProductIndexData()
        { }

        public static string GetIndexFileName()
        {
            if (_indexFileName == null)
            {
                _indexFileName = Path.Combine(ExternalInterface.CoreUtils.GetDataBaseFolder(), "productsIndex.txt");
            }

            return _indexFileName;
        }

        public string GetNextBarcode()
        {
            var startWraps = _wraps;
            while (_wraps - startWraps < 2)
            {
                var line = GetNextNonEmptyLine();
                if (line == null)
                {
                    return "";
                }
                var lineArray = line.Split('\t');

                if (lineArray.Length != 2)
                {
                    continue;
                }

                var barcodesArray = lineArray[0].Split('|');
                if (barcodesArray.Length <= 1)
                {
                    continue;
                }

                var barcode = barcodesArray[barcodesArray.Length - 1];
                if (!IsValidBarcode(barcode))
                {
                    continue;
                }

                return barcode;
            }

            return "";
        }

        public bool Exists
        {
            get
            {
                return File.Exists(GetIndexFileName());
            }
        }

        private bool IsValidBarcode(string barcode)
        {
            if (string.IsNullOrEmpty(barcode))
            {
                return false;
            }

            for (int i = 0; i < barcode.Length; i++)
            {
                if (char.IsDigit(barcode[i]) == false)
                {
                    return false;
                }
            }

            return true;
        }

        private StreamReader GetStreamReader()
        {
            if (_sr == null)
            {
                _sr = new StreamReader(GetIndexFileName());
            }
            return _sr;
        }

        private string GetNextLine()
        {
            var line = GetStreamReader().ReadLine();
            if (line == null)
            {
                _sr.Close();
                _sr = null;
                _wraps++;
                line = GetStreamReader().ReadLine();
            }

            return line;
        }

        private string GetNextNonEmptyLine()
        {
            var line = "";
            var startWraps = _wraps;

            do
            {
                line = GetNextLine();
            }
            while (String.IsNullOrEmpty(line) && _wraps - startWraps < 2);

            return String.IsNullOrEmpty(line) ? null : line;
        }
    }
}
