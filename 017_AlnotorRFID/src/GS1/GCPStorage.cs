using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using Alnotor.RFID;

namespace Alnotor.RFID.GS1
{
    /// <summary>
    /// Singleton - Interface for access
    /// </summary>
    [ComVisible(false)]
    public class GCPStorage
    {
        private static GCPStorage _instance;
        /// <summary>
        /// Instance of this class
        /// </summary>
        public static GCPStorage Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GCPStorage();

                return _instance;
            }
        }
        /// <summary>
        /// Internal data - grouped by length of GCP and array item index = lenght of gcp
        /// </summary>
        private List<Dictionary<string, int>> _comp = new List<Dictionary<string, int>>();
        /// <summary>
        /// Constructor
        /// </summary>
        private GCPStorage()
        {
            _loadResourceGCPList();
            string mainPath = RfidCommonCoreSupportHelper.RfidCommonCoreSupport?.MainPath;
            if (mainPath != null)
            {
                string cacheFile = Path.Combine(mainPath, "gcp.txt");
                UpdateFromFile(cacheFile);
            }
        }
        private void _loadResourceGCPList()
        {
            _comp.Clear();
            var assembly = typeof(GCPStorage).Assembly;
            var resourceName = "Alnotor.RFID.gcp.txt";
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader sr = new StreamReader(stream))
            {
                while (true)
                {
                    string line = sr.ReadLine();
                    if (line == null)
                        break;
                    _processResourceGCPListLine(line);
                }
            }
        }

        private char[] splitLineChars = new char[] { ';' };
        private void _processResourceGCPListLine(string line)
        {
            try
            {
                if (string.IsNullOrEmpty(line))
                    return;
                string[] pair = line.Split(splitLineChars);
                //gcp;length
                if (pair.Length < 2)
                    return;
                int companyPrefixLength = int.Parse(pair[1]);
                this.AddPrefix(pair[0], companyPrefixLength);
            }
            catch (Exception ex)
            {
                Log.Write("_processResourceGCPListLine", ex);
            }
        }
        /// <summary>
        /// Length returns by gcp if exists
        /// </summary>
        public int GetGCPLength(string companyPrefix)
        {
            if (string.IsNullOrEmpty(companyPrefix))
                return -1;
            if (companyPrefix.Length >= _comp.Count)
                return -1;
            int result = -1;
            if (_comp[companyPrefix.Length].TryGetValue(companyPrefix, out result))
            {
                return result;
            }
            return -1;
        }
        /// <summary>
        /// Length returns by gtin if exists - 0+gs1prefix(6-12)+serial(0)=14 symb
        /// </summary>
        /// <param name="gtin">GTIN to search the company prefix in.</param>
        /// <returns>Length of the company prefix or -1.</returns>
        public int GetGCPLengthByGTIN(string gtin)
        {
            if (string.IsNullOrEmpty(gtin))
                return -1;
            if (gtin.Length == 14)
                gtin = gtin.Substring(1);//delete first digit of indicator if not deleted before
            //cut to 2 next digits not possible because serial may include 0+11
            for (int i = _comp.Count - 1; i >= 1; i--)
            {
                if (gtin.Length < i)
                    continue;
                string cp = gtin.Substring(0, i);
                int result = -1;
                if (_comp[i].TryGetValue(cp, out result))
                {
                    return result;
                }

            }
            return -1;
        }
        /// <summary>
        /// Add new prefix in working storage - will be in RAM only
        /// </summary>
        public void AddPrefix(string companyPrefix, int length)
        {
            if (string.IsNullOrEmpty(companyPrefix))
                return;
            while (_comp.Count <= companyPrefix.Length)//if no exists create new
                _comp.Add(new Dictionary<string, int>());
            _comp[companyPrefix.Length][companyPrefix] = length;
        }
        /// <summary>
        /// Update storage from other file
        /// </summary>
        /// <param name="filePath">full path to file</param>
        public void UpdateFromFile(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                    return;
                using (StreamReader sr = new StreamReader(filePath))
                {
                    while (true)
                    {
                        string line = sr.ReadLine();
                        if (line == null)
                            break;
                        _processResourceGCPListLine(line);
                    }
                }
            }
            catch (Exception exp)
            {
                Log.Write("GCPStorage UpdateFromFile", exp);
            }
        }
    }

}
