/*
 * Converts strings over a 39-character alphabet ('#', '-', '/', the digits and upper-case A–Z) to
 * and from six bits per character on a BitStream. The static constructor indexes the table by
 * character for encoding, while decoding scans the same table by bit pattern, so both directions
 * agree as long as each character and each pattern occurs once. Encode checks the whole string
 * before writing anything. Decode consumes six-bit groups until the stream ends on a group
 * boundary.
 */
using System;
using System.Collections.Generic;
using Alnotor.RFID.ISO;

namespace Alnotor.RFID.ISO
{
    public class AlphaNum6BitCharSet
    {
        private class CharEntry
        {
            private char _c;
            public char C
            {
                get { return _c; }
                set { _c = value; }
            }

            private string _bitEncoding;
            public string BitEncoding
            {
                get { return _bitEncoding; }
                set { _bitEncoding = value; }
            }

        }

        /// <summary>
        /// Filled by the static constructor from _charEntries; a repeated character in the table
        /// would overwrite the earlier entry here.
        /// </summary>
        static Dictionary<char, CharEntry> _charMap;

        /// <summary>
        /// Each pattern equals the low six bits of the character's ASCII code: 'A' is 65 = 1000001,
        /// giving 000001, and '0' is 48 = 110000. Lower-case letters and spaces have no entry, and
        /// neither does pattern 000000.
        /// </summary>
        static CharEntry[] _charEntries = new CharEntry[] {	new CharEntry() { C =  '#', BitEncoding="100011"},
															new CharEntry() { C =  '-', BitEncoding="101101"},
															new CharEntry() { C =  '/', BitEncoding="101111"},
															new CharEntry() { C =  '0', BitEncoding="110000"},
															new CharEntry() { C =  '1', BitEncoding="110001"},
															new CharEntry() { C =  '2', BitEncoding="110010"},
															new CharEntry() { C =  '3', BitEncoding="110011"},
															new CharEntry() { C =  '4', BitEncoding="110100"},
															new CharEntry() { C =  '5', BitEncoding="110101"},
															new CharEntry() { C =  '6', BitEncoding="110110"},
															new CharEntry() { C =  '7', BitEncoding="110111"},
															new CharEntry() { C =  '8', BitEncoding="111000"},
															new CharEntry() { C =  '9', BitEncoding="111001"},
															new CharEntry() { C =  'A', BitEncoding="000001"},
															new CharEntry() { C =  'B', BitEncoding="000010"},
															new CharEntry() { C =  'C', BitEncoding="000011"},
															new CharEntry() { C =  'D', BitEncoding="000100"},
															new CharEntry() { C =  'E', BitEncoding="000101"},
															new CharEntry() { C =  'F', BitEncoding="000110"},
															new CharEntry() { C =  'G', BitEncoding="000111"},
															new CharEntry() { C =  'H', BitEncoding="001000"},
															new CharEntry() { C =  'I', BitEncoding="001001"},
															new CharEntry() { C =  'J', BitEncoding="001010"},
															new CharEntry() { C =  'K', BitEncoding="001011"},
															new CharEntry() { C =  'L', BitEncoding="001100"},
															new CharEntry() { C =  'M', BitEncoding="001101"},
															new CharEntry() { C =  'N', BitEncoding="001110"},
															new CharEntry() { C =  'O', BitEncoding="001111"},
															new CharEntry() { C =  'P', BitEncoding="010000"},
															new CharEntry() { C =  'Q', BitEncoding="010001"},
															new CharEntry() { C =  'R', BitEncoding="010010"},
															new CharEntry() { C =  'S', BitEncoding="010011"},
															new CharEntry() { C =  'T', BitEncoding="010100"},
															new CharEntry() { C =  'U', BitEncoding="010101"},
															new CharEntry() { C =  'V', BitEncoding="010110"},
															new CharEntry() { C =  'W', BitEncoding="010111"},
															new CharEntry() { C =  'X', BitEncoding="011000"},
															new CharEntry() { C =  'Y', BitEncoding="011001"},
															new CharEntry() { C =  'Z', BitEncoding="011010"}
														 };



        static AlphaNum6BitCharSet()
        {
            _charMap = new Dictionary<char, CharEntry>();

            foreach (var entry in _charEntries)
            {
                _charMap[entry.C] = entry;
            }
        }



        /// <summary>
        /// Validation runs as a separate first pass so an unsupported character throws before any
        /// bits reach the stream; an empty string writes nothing. Each character adds exactly six
        /// bits, so "A1" appends 000001 110001.
        /// </summary>
        public static void Encode(string s, BitStream bits)
        {
            // check the string for symbols ouside the character set
            foreach (var c in s)
                if (!_charMap.ContainsKey(c))
                    throw new Exception(String.Format("6 bit Alphanumeric encoding scheme does not support {0} character.",c));

            // write the string
            foreach (var c in s)
                _encodeChar(_charMap[c], bits);			
        }

        /// <summary>
        /// Reads until the stream is exhausted, so the stream must hold nothing after the encoded
        /// string. An empty stream gives "". Twelve bits 000001 110001 decode to "A1".
        /// </summary>
        public static string Decode(BitStream bs)
        {
            string result = "";
            while (true)
            {
                string bp = _read6BitPattern(bs);
                if (String.IsNullOrEmpty(bp))
                    break;
                result += (GetCharByPattern(bp)).ToString();
            }

            return result;
        }


        static string _read6BitPattern(BitStream bs)
        {
            string bin = "";
            for (int i = 0; i < 6; i++)
            {
                if (bs.IsEOF())
                {
                    // Running out of bits before the first bit of a group is the normal end.
                    // Running out mid-group throws: with 13 bits left, two characters decode and
                    // the stray bit throws.
                    if (i == 0) // just the end of the string
                        return "";
                    else
                        throw new Exception("Invalid 6-bit Alphanummeric format.");
                }
                else
                {
                    bool b = bs.Read();
                    if (b)
                        bin += "1";
                    else
                        bin += "0";
                }
            }
            return bin;
        }

        /// <summary>
        /// Linear search over the 39 entries; a pattern with no entry, such as 000000, throws.
        /// </summary>
        static char GetCharByPattern(string pattern)
        {
            foreach (var c in _charEntries)
            {
                if (c.BitEncoding == pattern)
                    return c.C;
            }
            throw new Exception("Invalid bit pattern in 6-bit string");
        }

        /// <summary>
        /// Writes the pattern left to right, so the first pattern character becomes the first bit
        /// written; any character other than '1' writes a zero bit.
        /// </summary>
        static void _encodeChar(CharEntry ce, BitStream bs)
        {
            for (int i = 0; i < ce.BitEncoding.Length; i++ )
            {
                if (ce.BitEncoding[i] == '1')
                    bs.Write(true);
                else
                    bs.Write(false);
            }
        }
    }
}
