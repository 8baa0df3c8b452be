/*
 * Models NXP chips with MCS header 7; serial extraction accepts only the eight TMN constants
 * listed in the supported array. For G2iM, G2iMPlus, UCODE9 and UCODE8 the serial is the last 35
 * bits of the TID, and the other supported models join 3 bits from offset 21 with 32 bits from
 * offset 32. When the instance is the shared G2IM_Plus model, it can also produce a write
 * parameter that sets the EPC bank size.
 */
using Alnotor.Core;
using System;

namespace Alnotor.RFID
{
    public class NxpChip : RfidChipModel
    {
        public const int G2il = 2054;//0x0806;
        public const int G2ilPlus = 2055;//0x0807;
        public const int G2XM = 0x0003;
        public const int G2XL = 0x0004;
        public const int G2iM = 2058;//0x080A;
        public const int G2iMPlus = 2059;//0x080B;
        public const int UCODE9 = 2453;//0x0995;
        public const int UCODE8 = 2196;//0x0894;
        /// <summary>
        /// Explicit override of the programmable EPC size; null means the getter falls back to the
        /// shared support setting.
        /// </summary>
        private Nullable<int> _writingVariableEPCBankSize;



        public NxpChip(UInt32 tmn, bool xtid, string displayName, UInt32 reservedBankSize, UInt32 epcuiiBankSize, UInt32 tidBankSize, UInt32 userBankSize)
            : base(RfidChipManufacturers.NXP_Semiconductors, tmn, xtid, displayName, reservedBankSize, epcuiiBankSize, tidBankSize, userBankSize)
        { }

        public override Boolean SupportsMcsSerialization
        { get { return true; } }

        public override UInt64 McsHeader { get { return 7; } }

        protected override UInt64 GetSelfSerializationSerialNumber(BitStream bits)
        {
            UInt64 model = (UInt64)bits[20, 12];
            if (!IsSupportedModel(model))
            {
                throw new NotSupportedException("Chip does not support MCS");
            }
            if (model == G2iM || model == G2iMPlus || model == UCODE9 || model == UCODE8)
            {
                return (UInt64)bits[61, 35];
            }
            else
            {
                // Example: bits 21-23 = 010 and a word of 0x12345678 give 0x212345678.
                long numHi = bits[21, 3];
                UInt64 numLo = (UInt64)bits[32, 32];
                UInt64 result = (UInt64)(numHi << 32) | numLo;
                return result;
            }
        }

        private bool IsSupportedModel(UInt64 model)
        {
            // Linear scan of the eight-element array.
            foreach (int supportedModel in _suportedModels)
                if (supportedModel == (long)model)
                    return true;

            return false;
        }

        public override int WritingVariableEPCBankSize
        {
            get
            {
                // Only the registered G2IM_Plus instance has a variable EPC size; any other model
                // reports -1 and ignores writes.
                if (this != RfidChipModels.G2IM_Plus)
                    return -1;

                if(this._writingVariableEPCBankSize.HasValue)
                {
                    return this._writingVariableEPCBankSize.Value;
                }

                // Prefers the value set on this instance, then the common-core support setting,
                // and returns -1 when no support object is registered or it supplies no value.
                return RfidCommonCoreSupportHelper.RfidCommonCoreSupport?.G2IMPlus_WritingVariableEPCBankSize ?? -1;
            }
            set
            {
                if (this != RfidChipModels.G2IM_Plus)
                    return;

                _writingVariableEPCBankSize = value;
            }
        }

        public override RfidCommandWriteParam CreateEPCInitializationWriteParam()
        {
            if (this != RfidChipModels.G2IM_Plus)
                return null;

            // Sizes up to 128 need no extra programming, so no parameter is returned.
            if(WritingVariableEPCBankSize<=128)
            {
                return null;
            }

            // The excess over 128 is rounded up to 64-bit blocks, so 200 gives 72 and then 2
            // blocks. More than 5 blocks, meaning above 448, throws.
            int i = (int)(WritingVariableEPCBankSize - 128);
            int num = i / 64;
            if((i % 64)!=0)
            {
                num++;
            }

            if(num>5)
            {
                throw new Exception(
                    $"Указанный в параметрах программируемый размер EPC ({this.WritingVariableEPCBankSize}) превосходит максимально допустимый ({448})");
            }

            // The block count goes in the high byte of the 16-bit word, so 2 becomes 0x0200 and is
            // written as "0200".
            UInt16 xpc_w1_value = (UInt16)num;

            xpc_w1_value <<= 8;
            // Byte 62 of the EPC bank expressed in bits (496), which is where the 16-bit field is
            // written.
            const int POSITION_IN_BITS = 62 * 8;
            try
            {
                CustomRfidField epc_lenght_field =
                    new CustomRfidField("", RfidBankId.EPC, POSITION_IN_BITS, 16, CustomRfidFieldConvertion.Hex);

                // в хексе преобразуется строка, что облегчает работу алгоритму записи
                string value = xpc_w1_value.ToString("X4");

                return new RfidCommandWriteParam(epc_lenght_field, value);
            }
            catch (Exception e)
            {
                Log.Write("Ошибка препрограммирования размера банка EPC.", e);
                throw new Exception("Ошибка препрограммирования размера EPC банка метки.", e);
            }
        }

        /// <summary>
        /// IsSupportedModel checks against this array, so a model added to serialization needs an
        /// entry here or the check throws NotSupportedException.
        /// </summary>
        private static int[] _suportedModels = new int[]{
            G2il, G2ilPlus, G2XM, G2XL, G2iM, G2iMPlus, UCODE9, UCODE8 };
    }
}
