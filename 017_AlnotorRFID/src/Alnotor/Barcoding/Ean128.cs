using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Alnotor.Barcoding
{
    /// <summary>
    /// GS1 application identifier: its code and the length of its data.
    /// </summary>
    public class AiTagInfo
    {
        public AiTagInfo(string key, int length, bool fixedLength)
        {
            Key = key;
            Length = length;
            FixedLength = fixedLength;
        }

        /// <summary>The AI code, e.g. "01".</summary>
        public string Key { get; private set; }

        /// <summary>Data length (fixed) or maximum data length (variable).</summary>
        public int Length { get; private set; }

        public bool FixedLength { get; private set; }
    }

    /// <summary>
    /// GS1-128 (EAN-128) barcode text split into its application identifiers:
    /// "(01)04601234567893(21)123", "]C1" + "0104601234567893" + GS + "21123", or the same without the symbology prefix.
    /// </summary>
    public class Ean128
    {
        private const char GS = '\x1D';

        private static readonly Dictionary<string, AiTagInfo> ais = new Dictionary<string, AiTagInfo>();

        static Ean128()
        {
            Fixed("00", 18); Fixed("01", 14); Fixed("02", 14);
            Variable("10", 20);
            Fixed("11", 6); Fixed("12", 6); Fixed("13", 6); Fixed("15", 6); Fixed("16", 6); Fixed("17", 6);
            Fixed("20", 2);
            Variable("21", 20); Variable("22", 20);
            Variable("240", 30); Variable("241", 30); Variable("242", 6); Variable("243", 20);
            Variable("250", 30); Variable("251", 30); Variable("253", 30); Variable("254", 20); Variable("255", 25);
            Variable("30", 8); Variable("37", 8);
            // measures: 31nn..36nn, the last digit is the decimal point position
            for (int ai = 310; ai <= 369; ai++)
                Fixed(ai.ToString(), 6);
            for (int ai = 390; ai <= 395; ai++)
                Variable(ai.ToString(), 15);
            Variable("400", 30); Variable("401", 30); Fixed("402", 17); Variable("403", 30);
            for (int ai = 410; ai <= 417; ai++)
                Fixed(ai.ToString(), 13);
            Variable("420", 20); Variable("421", 12); Fixed("422", 3); Variable("423", 15); Fixed("424", 3); Variable("425", 15); Fixed("426", 3);
            Fixed("7001", 13); Variable("7002", 30); Fixed("7003", 10);
            Variable("8001", 14); Variable("8002", 20); Variable("8003", 30); Variable("8004", 30); Fixed("8005", 6);
            Fixed("8006", 18); Variable("8007", 34); Variable("8008", 12); Fixed("8018", 18); Variable("8020", 25);
            Variable("90", 30);
            for (int ai = 91; ai <= 99; ai++)
                Variable(ai.ToString(), 90);
        }

        private static void Fixed(string key, int length)
        {
            ais[key] = new AiTagInfo(key, length, true);
        }

        private static void Variable(string key, int maxLength)
        {
            ais[key] = new AiTagInfo(key, maxLength, false);
        }

        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>AI 00: serial shipping container code.</summary>
        public string SSCC18
        {
            get { return Get("00"); }
        }

        /// <summary>AI 02: GTIN of the trade items contained in a logistic unit.</summary>
        public string SSCC14
        {
            get { return Get("02"); }
        }

        /// <summary>AI 01: GTIN-14.</summary>
        public string GTIN
        {
            get { return Get("01"); }
        }

        /// <summary>AI 21: serial number.</summary>
        public string SerialNumber
        {
            get { return Get("21"); }
        }

        /// <summary>The AIs found, in the order of the text.</summary>
        public IEnumerable<KeyValuePair<string, string>> Values
        {
            get { return values; }
        }

        private string Get(string ai)
        {
            string value;
            return values.TryGetValue(ai, out value) ? value : null;
        }

        /// <summary>The AI of that code, or null.</summary>
        public static AiTagInfo GetAiInfo(string ai)
        {
            AiTagInfo info;
            if (ai != null && ais.TryGetValue(ai, out info))
                return info;
            return null;
        }

        /// <summary>EAN-13/UPC form of a GTIN-14 that has no packaging indicator, else null.</summary>
        public static string UPCfromGTIN(string gtin)
        {
            if (string.IsNullOrEmpty(gtin) || gtin.Length != 14 || gtin[0] != '0')
                return null;
            return gtin.Substring(1);
        }

        /// <summary>
        /// Splits GS1-128 text into AIs; null when the text is not GS1-128
        /// (plain EAN-8/UPC-12/EAN-13/GTIN-14 digits, an unknown AI, wrong lengths).
        /// </summary>
        public static Ean128 Parse(string barcode)
        {
            if (string.IsNullOrEmpty(barcode))
                return null;

            string text = barcode.Trim();
            bool marked = false;
            if (text.StartsWith("]C1") || text.StartsWith("]e0") || text.StartsWith("]d2") || text.StartsWith("]Q3"))
            {
                text = text.Substring(3);
                marked = true;
            }
            text = text.TrimStart(GS);

            Ean128 result = new Ean128();
            if (text.IndexOf('(') >= 0)
            {
                MatchCollection matches = Regex.Matches(text, @"\((\d{2,4})\)([^(]*)");
                if (matches.Count == 0 || string.Concat(EnumerateMatches(matches)) != text)
                    return null;
                foreach (Match m in matches)
                {
                    AiTagInfo info = GetAiInfo(m.Groups[1].Value);
                    string data = m.Groups[2].Value.TrimEnd(GS);
                    if (info == null || data.Length == 0 || data.Length > info.Length || (info.FixedLength && data.Length != info.Length))
                        return null;
                    result.values[info.Key] = data;
                }
                return result;
            }

            if (!marked && Regex.IsMatch(text, @"^(\d{8}|\d{12}|\d{13}|\d{14})$"))
                return null;

            int pos = 0;
            while (pos < text.Length)
            {
                AiTagInfo info = null;
                for (int len = 2; len <= 4 && info == null; len++)
                {
                    if (pos + len <= text.Length)
                        info = GetAiInfo(text.Substring(pos, len));
                }
                if (info == null)
                    return null;
                pos += info.Key.Length;

                string data;
                if (info.FixedLength)
                {
                    if (pos + info.Length > text.Length)
                        return null;
                    data = text.Substring(pos, info.Length);
                    pos += info.Length;
                    if (pos < text.Length && text[pos] == GS)
                        pos++;
                }
                else
                {
                    int end = text.IndexOf(GS, pos);
                    if (end < 0)
                        end = text.Length;
                    data = text.Substring(pos, end - pos);
                    pos = Math.Min(end + 1, text.Length);
                    if (data.Length == 0 || data.Length > info.Length)
                        return null;
                }
                result.values[info.Key] = data;
            }
            return result.values.Count > 0 ? result : null;
        }

        private static IEnumerable<string> EnumerateMatches(MatchCollection matches)
        {
            foreach (Match m in matches)
                yield return m.Value;
        }
    }
}
