using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Alnotor.Diagnostics.Script
{
    internal class BarcodesToScan
    {
        static BarcodesToScan _instance;
        int _counter = 0;
        static string _barcodeListFileName;

        public static BarcodesToScan Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BarcodesToScan();
                    _instance.Load();
                }
                return _instance;
            }
        }

        List<string> _barcodeList = new List<string>();

        BarcodesToScan() { }

        private static string GetBarcodeListFileName()
        {
            if (_barcodeListFileName == null)
            {
                string path = Assembly.GetExecutingAssembly().GetName().CodeBase;

                Uri locationUri = new Uri(path);
                // Convert the path to a regular path.
                path = locationUri.LocalPath;
                if (!String.IsNullOrEmpty(path))
                {
                    path = Path.GetDirectoryName(path);
                }

                _barcodeListFileName = Path.Combine(path, "BarcodeList.txt");
            }

            return _barcodeListFileName;
        }

        public void Load()
        {
            _barcodeList.Clear();

            if (!File.Exists(GetBarcodeListFileName()))
                return;

            using (StreamReader sr = new StreamReader(GetBarcodeListFileName()))
            {
                string s;
                while ((s = sr.ReadLine()) != null)
                {
                    _barcodeList.Add(s);
                }
            }

            _counter = 0;
        }

        public string GetNextBarcode()
        {
            if (ProductIndexData.Instance.Exists)
            {
                return ProductIndexData.Instance.GetNextBarcode();
            }


            if (_barcodeList.Count == 0)
                return "";

            if (_counter >= _barcodeList.Count)
                _counter = 0;
            
            var barcode = _barcodeList[_counter];
            _counter++;

            return barcode;
        }
    }
}
