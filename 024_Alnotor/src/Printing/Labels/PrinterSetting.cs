/*
 * Describes one printer's configuration: its language, resolution, bitmap and template options,
 * offsets, delays, file search patterns and BthInfo entries. It can be built from explicit values
 * through chained constructors. It can also be built from a string-keyed dictionary whose keys are
 * matched case-insensitively and whose values are parsed from strings. The dictionary constructor
 * also splits a '|'-separated SearchPattern into SearchPatterns and collects BthInfo entries,
 * which CheckBthInfo matches against a device's class, manufacturer, subversion and optional
 * version.
 */
using System.Collections.Generic;

namespace Alnotor.Printing.Labels
{
    public class PrinterSetting
    {
        private string directory;

        /// <summary>
        /// Every explicit-value constructor chains to this one, so they all get a 200
        /// AfterPrintDelay and the default template and speed flags; the dictionary constructor
        /// does not chain and sets the same defaults itself.
        /// </summary>
        public PrinterSetting(PrinterLanguageType languageType, DpiScale dpi)
        {
            this.LanguageType = languageType;
            this.Dpi = dpi;
            this.AfterPrintDelay = 200;
            this.IsHexBitmapPrint = false;
            this.UseTemplate = true;
            this.UseSpeedAndContinuousLabel = true;
        }

        public PrinterSetting(string name, PrinterLanguageType languageType, DpiScale dpi) : this(languageType, dpi)
        {
            Name = name;
        }        

        public PrinterSetting(float dpiX, float dpiY, PrinterLanguageType languageType) : this (languageType, new DpiScale(dpiX, dpiY))
        {            
        }

        public PrinterSetting(string name, float dpiX, float dpiY, PrinterLanguageType languageType) : this(dpiX, dpiY, languageType)
        {            
            Name = name;            
        }

        public PrinterSetting(float dpiX, float dpiY, PrinterLanguageType languageType, bool isHexBitmapPrint, bool useTemplate, bool zipBitmap) : this(dpiX, dpiY, languageType)
        {            
            IsHexBitmapPrint = isHexBitmapPrint;
            ZipBitmap = zipBitmap;
            UseTemplate = useTemplate;
        }

        public PrinterSetting(string name, float dpiX, float dpiY, PrinterLanguageType languageType, bool isHexBitmapPrint, bool useTemplate, bool zipBitmap) : this(dpiX, dpiY, languageType, isHexBitmapPrint, useTemplate, zipBitmap)
        {            
            Name = name;            
        }

        public PrinterSetting(string name, float dpiX, float dpiY, PrinterLanguageType languageType, bool useSpeedAndContinuousLabel) : this(dpiX, dpiY, languageType)
        {            
            Name = name;            
            UseSpeedAndContinuousLabel = useSpeedAndContinuousLabel;
        }        

        public PrinterLanguageType LanguageType { get; set; }
        public DpiScale Dpi { get; set; }
        public bool IsHexBitmapPrint { get; set; }
        public bool ZipBitmap { get; set; }
        public bool UseTemplate { get; set; }
        public double? Speed { get; set; }
        public int? Contrast { get; set; }
        public int? LabelTop { get; set; }
        public int? LabelLeft { get; set; }
        public string Name { get; set; }
        public int AfterPrintDelay { get; set; }
        public int SendDelay { get; set; }

        /// <summary>
        /// Falls back to Name when no directory is set or when it is empty.
        /// </summary>
        public string Directory
        {
            get { return string.IsNullOrEmpty(directory) ? Name : directory; }
            set { directory = value; }
        }

        public string SearchPattern { get; set; }
        public string[] SearchPatterns { get; set; }
        public bool UseSpeedAndContinuousLabel { get; set; }
        public int? MaxWidthMM { get; set; }
        public bool IsColumnFormat { get; set; }
        public int? BufferSize { get; set; }        
        public int ContinuousModeFeeding { get; set; }

        public bool InvertLabel { get; set; }        

        public int TopShiftBufferInDots { get; set; }

        public bool UseImageFile { get; set; }

        /// <summary>
        /// A pattern such as "*.lbl | *.txt" becomes ["*.lbl", "*.txt"]. A pattern with no '|'
        /// returns early, untrimmed, and leaves SearchPatterns unassigned, so callers have to look
        /// at SearchPattern as well. Empty pieces are kept, so "a||b" gives three entries.
        /// </summary>
        private void CheckSearchPatterns()
        {
            if (string.IsNullOrEmpty(SearchPattern)) return;

            var result = SearchPattern.Split('|');

            if (result.Length == 1) return;

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = result[i].Trim();
            }

            SearchPatterns = result;
        }

        internal class BthInfo
        {
            internal uint MajorClass { get; set; }
            internal byte Version { get; set; }
            internal ushort Subversion { get; set; }
            internal ushort Manufacturer { get; set; }
        }
        /// <summary>
        /// This list stays null until a "bthinfo" key is loaded, and until then CheckBthInfo
        /// returns false.
        /// </summary>
        List<BthInfo> _bthInfos;

        /// <summary>
        /// An entry matches when class, manufacturer and subversion are equal. Its version is
        /// compared only when it is nonzero, so a stored version of 0 accepts any version. The
        /// first matching entry returns true.
        /// </summary>
        public bool CheckBthInfo(uint majorClass, byte version, ushort subversion, ushort manufacturer)
        {
            if (_bthInfos != null)
            {
                foreach (var info in _bthInfos)
                {
                    bool b = info.MajorClass == majorClass && info.Manufacturer == manufacturer && info.Subversion == subversion;
                    if (b && info.Version != 0)
                    {
                        b = b && info.Version == version;
                    }
                    if (b == true) return b;
                }
            }
            return false;
        }

        /// <summary>
        /// Keys are matched case-insensitively and unknown keys are ignored, so missing fields stay
        /// 0. Values must be strings in range for their type; for example, a version of "300"
        /// overflows byte and makes byte.Parse throw.
        /// </summary>
        private BthInfo LoadBtnInfo(Dictionary<string, object> dict)
        {
            var result = new BthInfo();
            foreach (var kv in dict)
            {
                switch (kv.Key.ToLower())
                {
                    case "majorclass":
                        result.MajorClass = uint.Parse((string)kv.Value);
                        break;
                    case "version":
                        result.Version = byte.Parse((string)kv.Value);
                        break;
                    case "subversion":
                        result.Subversion = ushort.Parse((string)kv.Value);
                        break;
                    case "manufacturer":
                        result.Manufacturer = ushort.Parse((string)kv.Value);
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Accepts either a list of dictionaries, a list of objects each cast to a dictionary, or a
        /// single dictionary. Each call appends to the list, so entries from repeated calls
        /// accumulate.
        /// </summary>
        private void LoadBtnInfo(KeyValuePair<string, object> kv)
        {
            if (_bthInfos == null) _bthInfos = new List<BthInfo>();

            if (kv.Value is List<Dictionary<string, object>>)
            {
                foreach (var dict in kv.Value as List<Dictionary<string, object>>)
                {
                    _bthInfos.Add(LoadBtnInfo(dict));
                }
            }
            else if (kv.Value is List<object>)
            {
                foreach (var dict in kv.Value as List<object>)
                {
                    _bthInfos.Add(LoadBtnInfo(dict as Dictionary<string, object>));
                }
            }
            else
            {
                _bthInfos.Add(LoadBtnInfo(kv.Value as Dictionary<string, object>));
            }

        }

        /// <summary>
        /// Defaults are set before the loop so that any key present overrides them. Numeric values
        /// go through Parse with the current culture, and a value that is not a string fails its
        /// cast.
        /// </summary>
        public PrinterSetting(Dictionary<string, object> dict)
        {
            float? dpiX = null, dpiY = null;

            this.IsHexBitmapPrint = false;
            this.UseTemplate = true;
            this.UseSpeedAndContinuousLabel = true;
            AfterPrintDelay = 200;
            SendDelay = 0;

            foreach (var kv in dict)
            {
                switch (kv.Key.ToLower())
                {
                    case "name":
                        Name = (string)kv.Value;
                        break;
                    case "language":
                        // The language name is matched ignoring case; a name that is not in the
                        // enum makes Enum.Parse throw.
                        LanguageType = (PrinterLanguageType)System.Enum.Parse(typeof(PrinterLanguageType), (string)kv.Value, true);                        
                        break;
                    case "hdpi":
                        dpiX = float.Parse((string)kv.Value);
                        break;
                    case "vdpi":
                        dpiY = float.Parse((string)kv.Value);
                        break;
                    case "directory":
                        Directory = (string)kv.Value;
                        break;
                    case "speed":
                        Speed = double.Parse((string)kv.Value);
                        break;
                    case "contrast":
                        Contrast = int.Parse((string)kv.Value);
                        break;
                    case "labeltop":
                        LabelTop = int.Parse((string)kv.Value);
                        break;
                    case "labelleft":
                        LabelLeft = int.Parse((string)kv.Value);
                        break;
                    case "usetemplate":
                        UseTemplate = bool.Parse((string)kv.Value);
                        break;
                    case "ishexbitmapprint":
                        IsHexBitmapPrint = bool.Parse((string)kv.Value);
                        break;
                    case "zipbitmap":
                        ZipBitmap = bool.Parse((string)kv.Value);
                        break;
                    case "searchpattern":
                        SearchPattern = (string)kv.Value;
                        break;
                    case "usespeedandcontinuouslabel":
                        UseSpeedAndContinuousLabel = bool.Parse((string)kv.Value);
                        break;
                    case "bthinfo":
                        LoadBtnInfo(kv);
                        break;
                    case "maxwidthmm":
                        MaxWidthMM = int.Parse((string)kv.Value);
                        break;
                    case "iscolumnformat":
                        IsColumnFormat = bool.Parse((string)kv.Value);
                        break;
                    case "buffersize":
                        BufferSize = int.Parse((string)kv.Value);
                        break;
                    case "continuousmodefeeding":
                        ContinuousModeFeeding = int.Parse((string)kv.Value);
                        break;
                    case "invertlabel":
                        InvertLabel = bool.Parse((string)kv.Value);
                        break;
                    case "topshiftbufferindots":
                        TopShiftBufferInDots = int.Parse((string)kv.Value);
                        break;
                    case "useimagefile":
                        UseImageFile = bool.Parse((string)kv.Value);
                        break;
                    case "afterprintdelay":
                        AfterPrintDelay = int.Parse((string)kv.Value);
                        break;
                    case "senddelay":
                        SendDelay = int.Parse((string)kv.Value);
                        break;
                }
            }

            // Dpi is set only when both hdpi and vdpi were given; otherwise it keeps its default
            // value.
            if (dpiX.HasValue && dpiY.HasValue)
            {
                Dpi = new DpiScale(dpiX.Value, dpiY.Value);
            }

            // Splitting runs after the loop, so the position of the "searchpattern" key in the
            // dictionary does not matter.
            CheckSearchPatterns();
        }
    }
}
