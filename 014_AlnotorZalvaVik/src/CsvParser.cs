/*
 * Splits one delimited line into fields with a character-driven state machine. ParseLine
 * classifies each character with GetInputID, looks up the next state in aActionDecider, and lets
 * PerformAction apply it to the shared field buffer and result list. One extra end-of-line step
 * then flushes the last field. Quoted fields may contain separators, a doubled quote inside them
 * gives one quote, and an unclosed quote discards the whole line.
 */
using System;
using System.Collections;
using System.Text;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Разбор строки с разделителями на поля.
    /// </summary>
    public class CsvParser
    {
        #region Public Methods

        /// <summary>Парсирует и разделяет строку на подстроки разделенные separator</summary>
        /// <param name="strInputString">обрабатываемая строка</param>
        /// <param name="separator">символ разделитель строки</param>
        /// <param name="FieldsCount">минимальное число полей, недостающие дополняются null</param>
        /// <returns>список подстрок</returns>
        /// <remarks>
        /// <para>Если парсится Csv - разделитель ','</para>
        /// <para>Если TabDelimited - '\t'</para>
        /// </remarks>
        public static ArrayList ParseLine(string strInputString, char separator, int FieldsCount = 0)
        {
            // Null or empty input returns an empty list that is not padded to FieldsCount.
            if (strInputString == null || strInputString == string.Empty)
            {
                return new ArrayList();
            }

            // Trimming is used only to detect the '#' comment marker. Fields are cut from the
            // untrimmed string, so surrounding spaces stay in them.
            var trimmedInputString = strInputString.Trim();
            if ((trimmedInputString.Length > 0) && (trimmedInputString[0] == '#'))
            {
                // # - симво комментария
                return new ArrayList();
            }

            int i = 0;
            int intInputStrLen;
            StringBuilder sbldrCurrentElement = new StringBuilder();
            ArrayList alParsedCsv = new ArrayList();

            intInputStrLen = strInputString.Length;

            sbldrCurrentElement = sbldrCurrentElement.Append("");
            int intCurrState = 0;
            i = 0;
            for (i = 0; i < intInputStrLen; i++)
            {
                // The row is the current state and the column is the input class. Trace of
                // "\"x,y\",z": the opening quote gives NO_ACTION, and x , y are appended in
                // SOQETE. The closing quote is appended in EOQETE, then the separator selects
                // EODQ_ON_ENS, which drops that quote and stores "x,y". Then z becomes the second
                // field.
                intCurrState = aActionDecider[intCurrState][GetInputID(strInputString[i], separator)];
                PerformAction(ref intCurrState, strInputString[i], ref sbldrCurrentElement, ref alParsedCsv);
            }

            // Column 3 is end of line. It stores the pending field, so "a," yields "a" and an
            // empty string. If a quote is still open (state SOQETE), it clears the list instead.
            intCurrState = aActionDecider[intCurrState][3];
            PerformAction(ref intCurrState, (char) 0, ref sbldrCurrentElement, ref alParsedCsv);

            // Padding also follows a line emptied by an unclosed quote, which then returns
            // FieldsCount nulls.
            if (alParsedCsv.Count < FieldsCount)
            {
                int missingCount = FieldsCount - alParsedCsv.Count;
                for (int j = 0; j < missingCount; j++)
                {
                    alParsedCsv.Add(null);
                }
            }

            return alParsedCsv;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the aActionDecider column: 0 for a double quote, 1 for the separator, 2 for
        /// anything else. The quote test runs first.
        /// </summary>
        private static int GetInputID(char chrInput,char separator)
        {
            if (chrInput == '\"')
            {
                return (0);
            }
            else if (chrInput == separator)
            {
                return (1);
            }

            return (2);
        }

        /// <summary>
        /// The buffer and list are passed by ref because a field end replaces the buffer. The two
        /// closing-quote states also rewrite intCurrState themselves.
        /// </summary>
        private static void PerformAction(ref int intCurrState, 
                                          char chrInputChar, 
                                          ref StringBuilder strElem, 
                                          ref ArrayList alParsedCsv)
        {
            string strTmpElem = null;

            switch (intCurrState)
            {
                case CONS:
                    {
                        // Конец поля - добавляем его и начинаем новое

                        strTmpElem = strElem.ToString();
                        alParsedCsv.Add(strTmpElem);
                        strElem = new StringBuilder();
                        break;
                    }
                // Appends unquoted text and every character inside quotes, including the closing
                // quote, which is removed again when the field ends.
                case EONS:
                case SOQETE:
                case EOQETE:
                    {
                        strElem.Append(chrInputChar);
                        break;
                    }
                case APV:
                    {
                        strTmpElem = strElem.ToString();
                        alParsedCsv.Add(strTmpElem);
                        break;
                    }
                case CSV:
                    {
                        // Строка закончилась внутри незакрытой кавычки
                        alParsedCsv.Clear();
                        break;
                    }
                // At end of line the last buffered character is the closing quote, so removing it
                // leaves the field text; "\"\"" yields an empty field.
                case DQ_ON_EOQETE:
                    {
                        strElem.Remove(strElem.Length - 1, 1);
                        strTmpElem = strElem.ToString();
                        alParsedCsv.Add(strTmpElem);
                        strElem = new StringBuilder();
                        intCurrState = APV;
                        break;
                    }
                // Covers an opening quote or the second quote of a doubled pair; neither is
                // stored, so "\"a\"\"b\"" yields a"b.
                case NO_ACTION:
                    {
                        break;
                    }
                // Setting CONS lets the next character start a fresh field, as after any
                // separator.
                case EODQ_ON_ENS:
                    {
                        strElem.Remove(strElem.Length - 1, 1);
                        strTmpElem = strElem.ToString();
                        alParsedCsv.Add(strTmpElem);
                        strElem = new StringBuilder();
                        intCurrState = CONS;
                        break;
                    }
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// These values are the row indexes of aActionDecider, so they must stay 0 to 8 in this
        /// order.
        /// </summary>
        private const int CONS = 0;
        private const int EONS = 1;
        private const int NO_ACTION = 2;
        private const int SOQETE = 3;
        private const int EOQETE = 4;
        private const int APV = 5;
        private const int CSV = 6;
        private const int DQ_ON_EOQETE = 7;
        private const int EODQ_ON_ENS = 8;
        #endregion

        #region Static Table
        /// <summary>
        /// There is one row per state, with columns for quote, separator, other character and end
        /// of line. After a closing quote (row 4), another quote returns to quoted mode and a
        /// separator ends the field. Any other character continues the field as unquoted text and
        /// keeps the quote.
        /// </summary>
        static int[][] aActionDecider = new int[][]
			{
				new int[] { NO_ACTION, CONS,        EONS,    APV          },
				new int[] { EONS,      CONS,        EONS,    APV          },
				new int[] { EOQETE,    SOQETE,      SOQETE,  CSV          },
				new int[] { EOQETE,    SOQETE,      SOQETE,  CSV          },
				new int[] { NO_ACTION, EODQ_ON_ENS, EONS,    DQ_ON_EOQETE },

				new int[] { APV,  APV,  APV,  APV  },
				new int[] { CSV,  CSV,  CSV,  CSV  },
				new int[] { APV,  APV,  APV,  APV  },
				new int[] { CONS, CONS, CONS, CONS }
			};
        #endregion
    }
}
