/*
 * Holds a bit offset where any negative value means undefined, and the shared any value is -1.
 * Conversions and the byte and word views treat undefined as zero, the comparisons never count it
 * as within a bound, and arithmetic on an undefined operand yields any.
 */
using System;

namespace Alnotor.RFID
{
    [Obsolete]
    public struct mbba
    {
        private int offset;

        #region CONSTRUCTOR
        public mbba(int offset)
        {
            this.offset = offset;
        }

        public mbba(uint offset)
        {
            this.offset = (int)offset;
        }
        #endregion CONSTRUCTOR

        #region OPERATORS
        public int Offset { get { return this.offset; } }

        public bool Undefined { get { return this.offset < 0; } }

        /// <summary>
        /// The byte and word views round down or up. For example, an offset of 20 gives InBytes 2,
        /// InBytesUp 3, InWords 1 and InWordsUp 2, and an undefined offset gives 0.
        /// </summary>
        public int InBytes { get { if (this.offset >= 0) return this.offset / 8; return 0; } }

        public int InBytesUp { get { if (this.offset >= 0) return (this.offset + 7) / 8; return 0; } }

        public int InWords { get { if (this.offset >= 0) return this.offset / 16; return 0; } }

        public int InWordsUp { get { if (this.offset >= 0) return (this.offset + 15) / 16; return 0; } }

        /// <summary>
        /// Both implicit conversions to integers map undefined to 0, so an undefined offset
        /// silently becomes position zero.
        /// </summary>
        public static implicit operator int(mbba p)
        {
            if (p.offset >= 0) return p.offset;
            return 0;
        }

        public static implicit operator uint(mbba p)
        {
            if (p.offset >= 0) return (uint)p.offset;
            return 0;
        }

        public static mbba operator +(mbba a, mbba b)
        {
            if ((a.offset >= 0) && (b.offset >= 0)) return (mbba)(a.offset + b.offset);
            return any;
        }

        /// <summary>
        /// A result below zero is itself undefined; for example, 8 - 16 gives an offset of -8, for
        /// which Undefined reports true.
        /// </summary>
        public static mbba operator -(mbba a, mbba b)
        {
            if ((a.offset >= 0) && (b.offset >= 0)) return (mbba)(a.offset - b.offset);
            return any;
        }

        public static bool operator <(mbba a, int b)
        {
            return (a.offset >= 0) && (a.offset < b);
        }

        /// <summary>
        /// Undefined counts as larger than any bound, while &lt; returns false for it, so neither
        /// check treats an undefined offset as in range.
        /// </summary>
        public static bool operator >(mbba a, int b)
        {
            return (a.offset < 0) || (a.offset > b);
        }

        public static implicit operator mbba(int p)
        {
            return new mbba(p);
        }


        public static implicit operator mbba(uint p)
        {
            return new mbba(p);
        }
        #endregion OPERATORS

        public override string ToString()
        {
            // Prints the raw offset in hex, so the undefined value any prints as 0xFFFFFFFF.
            return "0x" + this.offset.ToString("X");
        }

        public static readonly mbba any = new mbba(-1);
    }
}
