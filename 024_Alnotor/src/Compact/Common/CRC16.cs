using System;

namespace Alnotor.Compact.Common
{
    /// <summary>
    /// CRC-16/XMODEM (polynomial 0x1021, initial value 0, no reflection), as ZPL's compressed
    /// graphics (:Z64:) expect after the data.
    /// </summary>
    public static class CRC16
    {
        public static UInt16 GetCRC16_XMODEM(byte[] data, int offset, int count)
        {
            UInt16 crc = 0;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= (UInt16)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 0x8000) != 0)
                        crc = (UInt16)((crc << 1) ^ 0x1021);
                    else
                        crc = (UInt16)(crc << 1);
                }
            }
            return crc;
        }
    }
}
