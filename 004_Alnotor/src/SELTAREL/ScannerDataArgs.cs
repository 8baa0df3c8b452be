/*
 * Read-only carrier for one decoded scan: the data text and type text that OnScanDataMsg builds
 * and hands to ScannerDataEvent subscribers.
 */
using System;

namespace SELTAREL
{
    public class ScannerDataArgs : EventArgs
    {
        private string stScanData;
        private string stScanType;

        public ScannerDataArgs(string stScanData, string stScanType)
        {
            this.stScanData = stScanData;
            this.stScanType = stScanType;
        }

        public string ScanData
        {
            get
            {
                return stScanData;
            }
        }

        public string ScanType
        {
            get
            {
                return stScanType;
            }
        }
    }
}
