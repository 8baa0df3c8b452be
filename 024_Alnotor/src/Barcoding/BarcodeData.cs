using System.Collections.Generic;
using System.Text;

namespace Alnotor.Barcoding
{
    /// <summary>
    /// Barcode text with its GS1 application identifiers, when the text is GS1-128.
    /// </summary>
    public class BarcodeData
    {
        public BarcodeData(string text)
        {
            GS1 = Ean128.Parse(text);
        }

        /// <summary>The parsed GS1 fields, or null when the text is not GS1-128.</summary>
        public Ean128 GS1 { get; private set; }

        /// <summary>The fields as "(AI)value(AI)value".</summary>
        public string BarcodeGS1Formatted
        {
            get
            {
                var sb = new StringBuilder();
                foreach (KeyValuePair<string, string> ai in GS1.Values)
                    sb.Append('(').Append(ai.Key).Append(')').Append(ai.Value);
                return sb.ToString();
            }
        }
    }
}
