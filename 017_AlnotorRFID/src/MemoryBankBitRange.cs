/*
 * Describes a bit range within a tag memory bank, where -1 in either field means open. Both fields
 * at -1 mean the whole bank, and an open length alone means from the offset to the end.
 * Containment, byte or word alignment and union are all computed from the two fields without
 * knowing the bank size.
 */
using Alnotor.Core;
using System;
using System.Linq;

namespace Alnotor.RFID
{
    public struct MemoryBankBitRange
    {
        public static readonly MemoryBankBitRange Any = new MemoryBankBitRange(-1, -1);

        private readonly int _offset;
        private readonly int _length;

        public MemoryBankBitRange(int offset, int length)
        {
            // Values below -1 are rejected, so -1 is the only open marker.
            ThrowHelper.ArgumentOutOfRange.GreaterOrEquals("offset", offset, -1);
            ThrowHelper.ArgumentOutOfRange.GreaterOrEquals("length", length, -1);

            _offset = offset;
            _length = length;
        }

        public int Offset { get { return _offset; } }
        public int Length { get { return _length; } }

        public bool IsFixed { get { return _offset != -1 && _length != -1; } }
        public bool IsFullBank { get { return _offset == -1 && _length == -1; } }
        public bool IsEmpty { get { return _length == 0; } }

        public bool Contains(int offset)
        {
            // With an open offset, only the whole-bank range contains a position.
            if (_offset == -1)
                return _length == -1;

            if (_length == -1)
                return offset >= _offset;

            return offset >= _offset && offset < _offset + _length;
        }
        public bool Contains(MemoryBankBitRange range)
        {
            if (_offset == -1)
                return !range.IsEmpty;

            if (_length == -1)
                return range._offset >= _offset;

            // A fixed range contains another when both the other's first and last bits fall inside
            // it. For example, (8,16) contains (10,4) because 10 and 13 both lie in 8..23.
            return Contains(range._offset) && Contains(range._offset + range._length - 1);
        }

        public MemoryBankBitRange AlignToBytes()
        {
            // The offset rounds down to a multiple of 8, and the length grows by the dropped bits
            // before rounding up. For example, (13,10) becomes (8,16), which covers 13..22. An
            // open field becomes 0.
            int offset = (_offset == -1) ? 0 : _offset - _offset % 8;
            int length = (_length == -1) ? 0 : (_length + ((_offset == -1) ? 0 : _offset % 8) + 7) / 8 * 8;

            return new MemoryBankBitRange(offset, length);
        }

        public MemoryBankBitRange AlignToWords()
        {
            // Same rounding with 16-bit words; for example, (20,8) becomes (16,16).
            int offset = (_offset == -1) ? 0 : _offset - _offset % 16;
            int length = (_length == -1) ? 0 : (_length + ((_offset == -1) ? 0 : _offset % 16) + 15) / 16 * 16;

            return new MemoryBankBitRange(offset, length);
        }

        public MemoryBankBitRange Join(MemoryBankBitRange range)
        {
            if (IsEmpty) return range;

            // An open offset of -1 wins the minimum, and if either side is not fixed the length
            // stays open. Example: (8,8) joined with (32,8) gives (8,32).
            int offset = Math.Min(_offset, range._offset);
            int length = -1;
            if (IsFixed && range.IsFixed)
                length = Math.Max(_offset + _length, range._offset + range._length) - offset;

            return new MemoryBankBitRange(offset, length);
        }
    }
}
