/*
 * Compresses a bitmap, given as consecutive rows of width bytes, into delta-coded rows that are
 * handed out in chunks through a callback. Compress copies each row into Buffer and calls
 * CompressLine. CompressLine XORs the row with the previous one, writes a tree of bit masks
 * marking the changed bytes and then only those bytes, and swaps the two row buffers. Full chunks
 * go to endCompress with isEnd false, and the last one goes with isEnd true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alnotor.Printing.Labels
{
    public class TOPIXCompress
    {
        /// <summary>
        /// The buffer passed in is the compressor's own result buffer, which is reused once the
        /// callback returns. Only the first count bytes are valid, and they must be copied or
        /// consumed before returning.
        /// </summary>
        public delegate void EndCompress(byte[] buffer, int count, int width, bool isEnd);

        byte[] LastBuffer;
        byte[] Buffer;
        byte[, ,] line;

        int width;

        const int ResultBufferSize = 65535;

        byte[] resultBuffer;
        int posInResultBuffer;


        byte[] data;
        int maxSizeBuffer ;

        EndCompress endCompress;

        public TOPIXCompress(int width, byte[] data, EndCompress endCompress)
        {
            this.width = width;
            this.data = data;
            this.Buffer = new byte[width];
            this.LastBuffer = new byte[width];
            resultBuffer = new byte[ResultBufferSize];
            posInResultBuffer = 0;

            // Indexed as [group of 64 bytes, group of 8 bytes, byte]. Index 0 on the last two axes
            // holds that level's mask, so one row covers up to 8×8×8 = 512 bytes.
            line = new byte[8, 9, 9];
            // Keeps room for one worst-case row: the data bytes plus mask bytes. For width 100,
            // the reserve is 100 + 13×3 = 139, so the limit is 65396.
            maxSizeBuffer = ResultBufferSize - (width + ((width + 7) / 8) * 3);
            this.endCompress = endCompress;
            
        }

      

         void CompressLine()
        {
            // The check runs before the row is written, and the reserve ensures a whole row still
            // fits. Clearing LastBuffer after a flush makes the next chunk's first row XOR against
            // zeros, so each chunk starts from a full row.
            if (posInResultBuffer > maxSizeBuffer)
            {
                if (endCompress != null)
                    endCompress(resultBuffer, posInResultBuffer, width, false);
                posInResultBuffer = 0;

                for (int i = 0; i < LastBuffer.Length; i++)
                    LastBuffer[i] = 0;

            }

            int count = 0;

            #region Формирвание сжатой линии

            {//Формирвание сжатой линии

                count = 0;
                int i, j, k;
              
                byte firstByte = 0;
                count = 0;
                // Example: if only byte 9 changed, val is nonzero at i=0, j=2, k=2. That gives
                // byteColumn 0x40, byteLine 0x40 and firstByte 0x80.
                for (i = 0; (i <= 7) && (count < width); i++)
                {
                    byte byteLine = 0;
                    for (j = 1; (j <= 8) && (count < width); j++)
                    {
                        byte byteColumn = 0;
                        for (k = 1; (k <= 8) && (count < width); k++, count++)
                        {
                            byte val = (byte)(Buffer[count] ^ LastBuffer[count]);
                            line[i, j, k] = val;
                            if (val > 0)
                                byteColumn |= (byte)((1 << 8 - k));
                        }
                        line[i, j, 0] = byteColumn;

                        if (byteColumn != 0)
                            byteLine |= (byte)(1 << (8 - j));
                    }
                    line[i, 0, 0] = byteLine;

                    if (byteLine != 0)
                        firstByte |= (byte)(1 << 7 - i);
                }
                resultBuffer[posInResultBuffer++] = firstByte;

                // Output order is firstByte, then for each 64-byte group its byteLine mask, then
                // for each 8-byte group its mask followed by its changed bytes. Zero entries are
                // skipped, including the never-written line[i,0,k] for k above 0.
                for (i = 0; i <= 7; i++)
                {
                    for (j = 0; j <= 8; j++)
                    {
                        for (k = 0; k <= 8; k++)
                        {
                            byte val = line[i, j, k];
                            if (val != 0)
                            {
                                resultBuffer[posInResultBuffer++] = val;                        
                            }
                        }


                    }

                }
            }

            #endregion
            {
                // The buffers are swapped rather than copied. The row just encoded becomes the
                // reference for the next XOR, and the old reference is overwritten by the next
                // Array.Copy.
                byte[] nextBuf = LastBuffer;
                LastBuffer = Buffer;
                Buffer = nextBuf;
            }
        }

        public void Compress()
        {
            int index = 0;
          
            while (index < data.Length)
            {
             
                // data.Length must be a multiple of width; otherwise the last partial row makes
                // Array.Copy throw.
                Array.Copy(data, index, Buffer, 0, width);

                CompressLine();

                index += width;
            }
           
            // Empty data produces no callback at all.
            if ((posInResultBuffer > 0) && (endCompress != null))
                endCompress(resultBuffer, posInResultBuffer, width, true);

        }

        /// <summary>
        /// Returns how many bytes from pos equal data[pos], capped at 128; for example, {5,5,5,7}
        /// at pos 0 gives 3.
        /// </summary>
        int GetCount(byte[] data, int pos)
        {
            byte curent = data[pos];
            int i = pos + 1;
            int result = 1;

            while (i < data.Length)
            {
                if (curent != data[i])
                    return result;
                i++;
                result++;
                if (result == 128)
                    return 128;

            }
            return result;

        }

        /// <summary>
        /// A run of two or more equal bytes is written as the byte (1 − count) followed by the
        /// value. Literal bytes get a header of (count − 1) followed by up to 127 bytes. The total
        /// length after the two-byte big-endian prefix goes first. Example: {5,5,5,7} gives 00 04
        /// FE 05 00 07.
        /// </summary>
        byte[] GetTopix(byte[] data)
        {
            List<byte> result = new List<byte>();
            result.Add(0);
            result.Add(0);

            byte count_0 = 0;
            int pos_0 = 0;

            int i = 0;
            while (i < data.Length)
            {
                int count = GetCount(data, i);
                if (count > 1)
                {

                    if (count_0 > 0)
                    {
                        result[pos_0] = (byte)((byte)(count_0 - 1));
                        count_0 = 0;
                    }

                    // A run of 128 wraps to 0x81 here.
                    byte code = (byte)(0 - count + 1);
                    result.Add(code);
                    result.Add(data[i]);
                    i += count;
                }
                else
                {
                    if (count_0 == 0)
                    {
                        // Reserves the header slot; its value is filled in when the literal group
                        // closes.
                        pos_0 = result.Count;
                        result.Add(0);
                    }
                    result.Add(data[i]);

                    count_0++;

                    if (count_0 == 127)
                    {
                        result[pos_0] = (byte)(count_0 - 1);
                        count_0 = 0;
                    }
                    i++;
                }
            }
            
            if (count_0 > 0)
            {
                result[pos_0] = (byte)(count_0 - 1);
                count_0 = 0;
            }

            int countByte = result.Count - 2;

            result[0] = (byte)((countByte & 0xFF00) >> 8);
            result[1] = (byte)((countByte & 0x00FF));

           
            return result.ToArray();
        }
    }
}
