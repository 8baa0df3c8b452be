/*
 * Holds the options a barcode label is drawn with: symbology, module size, caption font and text
 * format, character set and checksum choices, and settings for QR, Data Matrix, composite and
 * expanded DataBar codes. Most members are plain auto-properties or field wrappers; only ECIMode
 * and DatabarExpandedSegments change the value they are given.
 */
using System.Drawing;

namespace Alnotor.Printing.Labels
{
    public class BarcodeSettings
    {
        public Alnotor.Barcoding.BarcodeType BarcodeType { get; set; }
        public float Module { get; set; }
        public bool ShowCaption { get; set; }
        public Font Font { get; set; }
        public TextFormatOptions FormatOptions { get; set; }
        public Charset128 Charset128 { get; set; }
        public bool CalChecksum { get; set; }
        public GS1Delimiter GS1Delimiter { get; set; }
        public DataMatrixSize DataMatrixSize { get; set; }
        public EncodingMode EncodingMode { get; set; }

        public int mQRCodeVersion;

        /// <summary>
        /// Reads and writes mQRCodeVersion directly, with no range check.
        /// </summary>
        public int QRVersion
        {
            get { return mQRCodeVersion; }
            set { mQRCodeVersion = value; }
        }

        private int mECIMode;

        /// <summary>
        /// Clamps instead of rejecting: setting 1 stores 3 and setting 40 stores 26.
        /// </summary>
        public int ECIMode
        {
            get { return mECIMode; }
            set
            {
                if (value < 3)
                    value = 3;
                if (value > 26)
                    value = 26;
                mECIMode = value;
            }
        }

        private string mCompositeMessage;

        public string CompositeMessage
        {
            get { return mCompositeMessage; }
            set { mCompositeMessage = value; }
        }
        private Charset128 mCompositeMode;

        public Charset128 CompositeMode
        {
            get { return mCompositeMode; }
            set { mCompositeMode = value; }
        }

        private int mDatabarExpandedSegments;

        /// <summary>
        /// Accepts only even counts from 2 to 22; any other value, such as 7 or 24, is stored as 0
        /// instead of throwing.
        /// </summary>
        public int DatabarExpandedSegments
        {
            get { return mDatabarExpandedSegments; }
            set
            {
                if (value < 2 || value > 22 || (value % 2) != 0)
                    value = 0;
                mDatabarExpandedSegments = value;
            }
        }

        private QRCodeErrorLevel mQRCodeErrorLevel;

        public QRCodeErrorLevel QRCodeErrorLevel
        {
            get { return mQRCodeErrorLevel; }
            set { mQRCodeErrorLevel = value; }
        }
    }
}
