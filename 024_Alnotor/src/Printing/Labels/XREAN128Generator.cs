/*
 * Extends the Code 128 generator so input can mark its separator with a substitute string and the
 * caption can be shown split into bracketed identifier fields. PrepareText swaps the substitute
 * for the separator character before base encoding. MakeDisplayText first tries to format the text
 * through BarcodeData. If that gives no GS1 result, it loops the two ConvertAIElement overloads
 * over the text with a shared from cursor. The static knownAI table, built once in the static
 * constructor, decides how long each field is.
 */
using System.Collections;
using System.ComponentModel;
using System.Text;

namespace Alnotor.Printing.Labels
{
    public class XREAN128Generator : XRCode128Generator
    {
        #region AIElement private class

        /// <summary>
        /// One table row: the identifier prefix, a total field length that counts the prefix, and
        /// whether that length is fixed.
        /// </summary>
        private class AIElement
        {
            public AIElement(string ai, int length, bool predefined)
            {
                this.ai = ai;
                this.length = length;
                this.predefined = predefined;
            }

            public string ai;
            public int length;
            public bool predefined;
        }

        #endregion

        private const string defaultFNC1Subst = "#";
        private const char FNC1 = 'f';
        private string fnc1Subst = defaultFNC1Subst;
        private bool decodeText = true;

        /// <summary>
        /// One-character string holding the separator, taken from charSetA at index 102; used for
        /// both substitution and splitting.
        /// </summary>
        private static string fnc1Char; 

        /// <summary>
        /// Searched front to back and the first StartsWith match wins, so row order decides which
        /// prefix applies.
        /// </summary>
        private static ArrayList knownAI;
    
        static XREAN128Generator()
        {
            fnc1Char = new string((char)charSetA[102], 1);

            knownAI = new ArrayList();

            // Longer prefixes come before the two-digit ones that share their start, so "3102..."
            // matches "310", a variable-length row, and never the fixed-length "31".
            knownAI.Add(new AIElement("8001", 0, false));
            knownAI.Add(new AIElement("8002", 0, false));
            knownAI.Add(new AIElement("8003", 0, false));
            knownAI.Add(new AIElement("8004", 0, false));
            knownAI.Add(new AIElement("8005", 0, false));
            knownAI.Add(new AIElement("8100", 0, false));
            knownAI.Add(new AIElement("8101", 0, false));
            knownAI.Add(new AIElement("8102", 0, false));
            knownAI.Add(new AIElement("240", 0, false));
            knownAI.Add(new AIElement("250", 0, false));
            knownAI.Add(new AIElement("310", 0, false));
            knownAI.Add(new AIElement("311", 0, false));
            knownAI.Add(new AIElement("312", 0, false));
            knownAI.Add(new AIElement("313", 0, false));
            knownAI.Add(new AIElement("314", 0, false));
            knownAI.Add(new AIElement("315", 0, false));
            knownAI.Add(new AIElement("316", 0, false));
            knownAI.Add(new AIElement("320", 0, false));
            knownAI.Add(new AIElement("321", 0, false));
            knownAI.Add(new AIElement("322", 0, false));
            knownAI.Add(new AIElement("323", 0, false));
            knownAI.Add(new AIElement("324", 0, false));
            knownAI.Add(new AIElement("325", 0, false));
            knownAI.Add(new AIElement("326", 0, false));
            knownAI.Add(new AIElement("327", 0, false));
            knownAI.Add(new AIElement("328", 0, false));
            knownAI.Add(new AIElement("329", 0, false));
            knownAI.Add(new AIElement("330", 0, false));
            knownAI.Add(new AIElement("331", 0, false));
            knownAI.Add(new AIElement("332", 0, false));
            knownAI.Add(new AIElement("333", 0, false));
            knownAI.Add(new AIElement("334", 0, false));
            knownAI.Add(new AIElement("335", 0, false));
            knownAI.Add(new AIElement("336", 0, false));
            knownAI.Add(new AIElement("340", 0, false));
            knownAI.Add(new AIElement("341", 0, false));
            knownAI.Add(new AIElement("342", 0, false));
            knownAI.Add(new AIElement("343", 0, false));
            knownAI.Add(new AIElement("344", 0, false));
            knownAI.Add(new AIElement("345", 0, false));
            knownAI.Add(new AIElement("346", 0, false));
            knownAI.Add(new AIElement("347", 0, false));
            knownAI.Add(new AIElement("348", 0, false));
            knownAI.Add(new AIElement("349", 0, false));
            knownAI.Add(new AIElement("350", 0, false));
            knownAI.Add(new AIElement("351", 0, false));
            knownAI.Add(new AIElement("352", 0, false));
            knownAI.Add(new AIElement("353", 0, false));
            knownAI.Add(new AIElement("354", 0, false));
            knownAI.Add(new AIElement("355", 0, false));
            knownAI.Add(new AIElement("356", 0, false));
            knownAI.Add(new AIElement("360", 0, false));
            knownAI.Add(new AIElement("361", 0, false));
            knownAI.Add(new AIElement("362", 0, false));
            knownAI.Add(new AIElement("363", 0, false));
            knownAI.Add(new AIElement("364", 0, false));
            knownAI.Add(new AIElement("365", 0, false));
            knownAI.Add(new AIElement("366", 0, false));
            knownAI.Add(new AIElement("367", 0, false));
            knownAI.Add(new AIElement("368", 0, false));
            knownAI.Add(new AIElement("369", 0, false));
            knownAI.Add(new AIElement("400", 0, false));
            knownAI.Add(new AIElement("410", 0, false));
            knownAI.Add(new AIElement("411", 0, false));
            knownAI.Add(new AIElement("412", 0, false));
            knownAI.Add(new AIElement("420", 0, false));
            knownAI.Add(new AIElement("421", 0, false));

            knownAI.Add(new AIElement("00", 20, true));
            knownAI.Add(new AIElement("01", 16, true));
            knownAI.Add(new AIElement("02", 16, true));
            knownAI.Add(new AIElement("03", 16, true));
            knownAI.Add(new AIElement("04", 18, true));
            knownAI.Add(new AIElement("11", 8, true));
            knownAI.Add(new AIElement("12", 8, true));
            knownAI.Add(new AIElement("13", 8, true));
            knownAI.Add(new AIElement("14", 8, true));
            knownAI.Add(new AIElement("15", 8, true));
            knownAI.Add(new AIElement("16", 8, true));
            knownAI.Add(new AIElement("17", 8, true));
            knownAI.Add(new AIElement("18", 8, true));
            knownAI.Add(new AIElement("19", 8, true));
            knownAI.Add(new AIElement("20", 8, true));
            // Special handling
            knownAI.Add(new AIElement("23", 0, true));
            knownAI.Add(new AIElement("31", 10, true));
            knownAI.Add(new AIElement("32", 10, true));
            knownAI.Add(new AIElement("33", 10, true));
            knownAI.Add(new AIElement("34", 10, true));
            knownAI.Add(new AIElement("35", 10, true));
            knownAI.Add(new AIElement("36", 10, true));
            knownAI.Add(new AIElement("41", 16, true));

            // No length
            knownAI.Add(new AIElement("10", 0, false));
            knownAI.Add(new AIElement("21", 0, false));
            knownAI.Add(new AIElement("22", 0, false));
            knownAI.Add(new AIElement("22", 0, false));
            knownAI.Add(new AIElement("30", 0, false));
            knownAI.Add(new AIElement("37", 0, false));
            knownAI.Add(new AIElement("90", 0, false));
            knownAI.Add(new AIElement("91", 0, false));
            knownAI.Add(new AIElement("92", 0, false));
            knownAI.Add(new AIElement("93", 0, false));
            knownAI.Add(new AIElement("94", 0, false));
            knownAI.Add(new AIElement("95", 0, false));
            knownAI.Add(new AIElement("96", 0, false));
            knownAI.Add(new AIElement("97", 0, false));
            knownAI.Add(new AIElement("98", 0, false));
            knownAI.Add(new AIElement("99", 0, false));
        }

        /// <summary>
        /// text already begins at the cursor, so indexes here are relative to it and are added to
        /// from. Fixed rows advance from by their full length. Example: "01" with length 16 turns
        /// "0112345678901231..." into "(01)12345678901231" and moves from on by 16.
        /// </summary>
        private static string ConvertAIElement(string text, ref int from, AIElement ai)
        {
            string result;
            if (ai.predefined)
            {
                // Identifier 23 reads its own data length from the character right after the
                // prefix and includes that character. For "2351234", Char2Int gives 5 for '5',
                // which yields "(23)51234" and advances from by 7.
                if (ai.ai == "23")
                {
                    int sl = Char2Int(text[ai.ai.Length]);
                    result = string.Format("({0}){1}", ai.ai, text.Substring(ai.ai.Length, sl));
                    from += ai.ai.Length + sl;
                }
                else
                {
                    // A fixed field longer than the remaining text takes whatever is left. from
                    // still moves on by the full length, which can push it past the end and stop
                    // the caller's loop.
                    if (ai.length > text.Length)
                        result = string.Format("({0}){1}", ai.ai, text.Substring(ai.ai.Length));
                    else
                        result = string.Format("({0}){1}", ai.ai, text.Substring(ai.ai.Length, ai.length - ai.ai.Length));
                    from += ai.length;
                }
            }
            else
            {
                // Variable fields run up to the next separator. When IndexOf finds none it returns
                // -1, which becomes from and ends the caller's loop. When one is found, from skips
                // past it, so "10ABC" plus a separator advances from by 6.
                var fnc1Pos = text.IndexOf(fnc1Char);
                if (fnc1Pos <= 0)
                {
                    result = string.Format("({0}){1}", ai.ai, text.Substring(ai.ai.Length));
                    from = fnc1Pos;
                }
                else
                {
                    result = string.Format("({0}){1}", ai.ai, text.Substring(ai.ai.Length, fnc1Pos - ai.ai.Length));
                    from += fnc1Pos + 1;
                }
            }
            return result;
        }

        /// <summary>
        /// Decodes one field starting at from and moves from to the start of the next field, or to
        /// -1 when the text is used up. Leading separators are skipped first. Text that matches no
        /// prefix falls back to the plain characters before the next separator, without brackets.
        /// </summary>
        private static string ConvertAIElement(string text, ref int from)
        {
            string result = string.Empty;
            var len = text.Length;

            var f = from;
            while (f < len && text[f] == charSetA[102])
            {
                f++;
                from++;
            }
            // Re-bases text at the cursor so the prefix match and the overload above can work from
            // index 0.
            text = text.Substring(from);

            var c = knownAI.Count;
            for (var i = 0; i < c; i++)
            {
                var ai = (AIElement)knownAI[i];

                if (text.StartsWith(ai.ai))
                {
                    result = ConvertAIElement(text, ref from, ai);
                    break;
                }
            }

            // A match always yields at least "(prefix)", so an empty result means no prefix
            // matched. Empty remaining text lands here too and sets from to -1.
            if (result == string.Empty)
            {
                var fnc1Pos = text.IndexOf(fnc1Char);
                if (fnc1Pos <= 0)
                {
                    result = text.Substring(0);
                    from = fnc1Pos;
                }
                else
                {
                    result = text.Substring(0, fnc1Pos);
                    from += fnc1Pos + 1;
                }
            }

            // Strips any separator still inside the result, such as one caught inside a
            // fixed-length field.
            return result.Replace(fnc1Char, string.Empty);
        }

        /// <summary>
        /// Designer-visible string that input uses in place of the separator. The default is "#".
        /// Null or empty turns substitution off, because string.Replace throws on an empty search
        /// value.
        /// </summary>
        [Browsable(true), DefaultValue(defaultFNC1Subst)]
        public string FNC1Substitute
        {
            get { return fnc1Subst; }
            set { fnc1Subst = value; }
        }

        [Browsable(true), DefaultValue(true)]
        public bool HumanReadableText
        {
            get { return decodeText; }
            set { decodeText = value; }
        }

        /// <summary>
        /// Adds the 'f' marker to the list the base class passes in.
        /// </summary>
        protected override void InsertControlCharsIndexes(ArrayList text)
        {
            text.Add(FNC1);
        }

        /// <summary>
        /// Substitution must happen before the base encoder sees the text, or the substitute would
        /// be encoded as ordinary characters.
        /// </summary>
        protected override char[] PrepareText(string text)
        {
            if (fnc1Subst != null && fnc1Subst != string.Empty)
                text = text.Replace(fnc1Subst, fnc1Char);
            return base.PrepareText(text);
        }

        /// <summary>
        /// Builds the caption. With decoding on, text that has no "(" is first offered to
        /// BarcodeData and returned formatted if a GS1 result exists. Otherwise the text is split
        /// field by field. With decoding off, the substitute is simply removed.
        /// </summary>
        protected internal override string MakeDisplayText(string text)
        {
            if (decodeText && !string.IsNullOrEmpty(text) && !text.Contains("("))//we can show human readable text
            {
                var bdata = new Alnotor.Barcoding.BarcodeData(text);
                if ((object)bdata != null && (object)bdata.GS1 != null)
                    return bdata.BarcodeGS1Formatted;
            }
            if (decodeText)
            {
                if (fnc1Subst != null && fnc1Subst != string.Empty)
                    text = text.Replace(fnc1Subst, fnc1Char);
                var sb = new StringBuilder();
                var from = 0;
                // Length is taken after substitution so it matches the indexes the cursor uses.
                var len = text.Length;

                // Runs at least once. Example: "0112345678901231#10ABC" gives "(01)12345678901231"
                // with from at 16, then "(10)ABC" with from at -1, so the loop ends.
                do
                {
                    sb.Append(ConvertAIElement(text, ref from));
                } while (from >= 0 && from < len);

                return sb.ToString();
            }

            // Without decoding, the substitute is dropped and no separator is put in its place.
            if (fnc1Subst != null && fnc1Subst != string.Empty)
                text = text.Replace(fnc1Subst, string.Empty);
            return text;
        }
    }
}
