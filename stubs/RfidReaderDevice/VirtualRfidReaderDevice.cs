// Stand-in for the handheld's UHF reader device (the driver behind RfidReader._reader), which needs the
// reader hardware. It has the tags it is given in its field, as the hex contents of their memory banks,
// and answers inventories and access specs (prefilters, access password, word reads and writes) from
// that memory, changing it on writes.
using System;
using System.Collections.Generic;
using Alnotor.RFID;
using Alnotor.RFID.LLRP;

namespace RfidReaderDevice
{
    public class VirtualRfidReaderDevice : IRfidReaderDevice
    {
        private class FieldTag
        {
            public readonly BitStream[] Banks = new BitStream[4];
        }

        private readonly List<FieldTag> field = new List<FieldTag>();
        private readonly List<RfidGPOInfo> gpo = new List<RfidGPOInfo> { new RfidGPOInfo(1, false), new RfidGPOInfo(2, false) };
        private int power = 30;

        public event EventHandler<RfidReadEventArgs> TagRead;
        public event EventHandler<RfidTagChangedEventArgs> TagChanged;

        /// <summary>Puts a tag in the field; banks as hex (the EPC bank from its CRC word on).</summary>
        public void AddTag(string reservedHex, string epcBankHex, string tidHex, string userHex)
        {
            var tag = new FieldTag();
            tag.Banks[(int)RfidBankId.RESERVED] = new BitStream(reservedHex ?? "0000000000000000");
            tag.Banks[(int)RfidBankId.EPC] = new BitStream(epcBankHex);
            tag.Banks[(int)RfidBankId.TID] = new BitStream(tidHex ?? "");
            tag.Banks[(int)RfidBankId.USER] = new BitStream(userHex ?? "");
            field.Add(tag);
        }

        /// <summary>Bank contents of the n-th tag, as hex.</summary>
        public string GetBank(int index, RfidBankId bank)
        {
            return HexString.GetBinaryString(field[index].Banks[(int)bank].ToBytesArray());
        }

        public void SetTransmitPower(int power)
        {
            this.power = power;
        }

        public RfidReaderCapabilities GetCapabilities()
        {
            var antennas = new RfidAntennaInfoCollection();
            antennas.Add(new RfidAntennaInfo(1, true, true, 0, power));
            var capabilities = new RfidReaderCapabilities(antennas);
            capabilities.GPO.AddRange(gpo);
            return capabilities;
        }

        public void LookupTagsBegin(int maxTags, int accessPassword, bool includeUserBank, bool includeTidBank, bool includeEpcBank, int timeout, int session)
        {
            LookupTagsBegin(maxTags, accessPassword, includeUserBank, includeTidBank, includeEpcBank, timeout, session, 0, 0);
        }

        public void LookupTagsBegin(int maxTags, int accessPassword, bool includeUserBank, bool includeTidBank, bool includeEpcBank, int timeout, int session, uint userBankLength, uint tidBankLength)
        {
            var tags = new List<RfidTag>();
            foreach (FieldTag fieldTag in field)
            {
                if (tags.Count >= maxTags)
                    break;
                if (!PasswordMatches(fieldTag, (uint)accessPassword))
                    continue;
                RfidTag tag = CreateTag(fieldTag);
                if (includeEpcBank)
                    tag.Decode(Read(fieldTag, RfidBankId.EPC, 0, 0));
                if (includeTidBank)
                    tag.Decode(Read(fieldTag, RfidBankId.TID, 0, (int)tidBankLength));
                if (includeUserBank)
                    tag.Decode(Read(fieldTag, RfidBankId.USER, 0, (int)userBankLength));
                tags.Add(tag);
            }
            TagRead?.Invoke(this, new RfidReadEventArgs(tags.ToArray()));
        }

        /// <summary>The inventory answered at once; nothing keeps running.</summary>
        public void LookupTagsEnd()
        {
        }

        public RfidTag[] Execute(Command command)
        {
            var result = new List<RfidTag>();
            foreach (FieldTag fieldTag in field)
            {
                if (!Matches(fieldTag, command.Prefilters) || !PasswordMatches(fieldTag, command.AccessPassword))
                    continue;

                bool written = false;
                foreach (AccessWrite write in command.Writes)
                {
                    if (write.DataLength == 0)
                        continue;
                    var data = new BitStream(write.Data);
                    BitStream bank = fieldTag.Banks[(int)write.BankId];
                    int offset = write.OffsetInWords * 16;
                    for (int i = 0; i < data.Length; i++)
                        bank[offset + i] = data[i];
                    written = true;
                }

                RfidTag tag = CreateTag(fieldTag);
                foreach (AccessRead read in command.Reads)
                    tag.Decode(Read(fieldTag, read.BankId, read.OffsetInWords, read.LengthInWords));
                result.Add(tag);
                if (written)
                    TagChanged?.Invoke(this, new RfidTagChangedEventArgs(new[] { tag }));
            }
            return result.ToArray();
        }

        public void Disconnect()
        {
        }

        /// <summary>Every prefilter's bits (bit stream bytes, as the command builder makes them) stand in the tag's bank.</summary>
        private static bool Matches(FieldTag tag, IList<PreFilter> prefilters)
        {
            foreach (PreFilter filter in prefilters)
            {
#pragma warning disable 618
                var mask = new BitStream(filter.Data ?? new byte[0]);
#pragma warning restore 618
                BitStream bank = tag.Banks[(int)filter.BankId];
                if (filter.OffsetInBits + filter.LengthInBits > bank.Length)
                    return false;
                for (int i = 0; i < filter.LengthInBits; i++)
                {
                    if (bank[filter.OffsetInBits + i] != mask[i])
                        return false;
                }
            }
            return true;
        }

        /// <summary>A tag with an access password (RESERVED bits 32-63) answers only to that password.</summary>
        private static bool PasswordMatches(FieldTag tag, uint accessPassword)
        {
            BitStream reserved = tag.Banks[(int)RfidBankId.RESERVED];
            uint password = reserved.Length >= 64 ? (uint)reserved[32, 32] : 0;
            return password == 0 || password == accessPassword;
        }

        /// <summary>Words from the offset; length 0 reads to the end of the bank.</summary>
        private static RfidBankData Read(FieldTag tag, RfidBankId bankId, int offsetInWords, int lengthInWords)
        {
            BitStream bank = tag.Banks[(int)bankId];
            int offset = Math.Min(offsetInWords * 16, bank.Length);
            int length = lengthInWords > 0 ? Math.Min(lengthInWords * 16, bank.Length - offset) : bank.Length - offset;
            string hex = HexString.GetBinaryString(bank.ToBytesArray(offset, length));
            return new RfidBankData(bankId, hex, offset);
        }

        /// <summary>The tag as an inventory reports it: its EPC (PC length) and PC word.</summary>
        private RfidTag CreateTag(FieldTag fieldTag)
        {
            BitStream epcBank = fieldTag.Banks[(int)RfidBankId.EPC];
            ushort pc = (ushort)epcBank[16, 16];
            int epcBits = Math.Min((pc >> 11) * 16, epcBank.Length - 32);
            string tagId = HexString.GetBinaryString(epcBank.ToBytesArray(32, epcBits));
            return new RfidTag(this, 1, -50, tagId, pc);
        }
    }
}
