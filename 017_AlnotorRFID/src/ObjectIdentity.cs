/*
 * Turns a tag ID string into a GS1 or ISO identity and exposes validity, error text and a
 * bit-string view of it. Decoding either uses the protocol control word to pick one decoder, or
 * tries both decoders when no word is given. In both cases the result keeps the raw tag ID.
 * BinaryString shows the raw ID after an error, otherwise the bytes that subclasses saved through
 * SaveWrongDecodedArray, and otherwise the word-aligned output of Encode.
 */
using System;
using System.Runtime.InteropServices;

namespace Alnotor.RFID
{
    [IgnoreMissingMemberExceptions]
    public abstract class ObjectIdentity
    {
        protected string errorString;
        protected string warningString;
        protected string rawTagId;
        private string binaryString;
        protected ObjectIdentity() { }
        private bool isValid = true;
        public bool IsValid
        {
            // A warning alone leaves the object valid. Only a cleared flag or a set error string
            // makes it invalid.
            get { return isValid && this.errorString == null; }
            protected set { this.isValid = value; }
        }

        public string ErrorString
        {
            get
            {
                // Falls back to the warning, so a non-null value does not by itself mean the
                // identity is invalid.
                if (this.errorString == null)
                    return warningString;
                return this.errorString; 
            }
        }

        public string BinaryString
        {
            get
            {
                // When decoding recorded an error, the raw tag ID is returned unchanged instead of
                // a bit string.
                if (this.errorString != null)
                    return rawTagId;
                // Any exception from encoding becomes the text "[message]", so this getter does
                // not throw for that reason.
                try
                {
                    byte[] data = null;
                    // Saved bytes take priority over re-encoding until ClearWrongDecodedArray
                    // resets them.
                    if (this._savedWrongDecodedArray == null)
                    {
                        data = Encode(true); // для generic выгоднее чтобы разворачивались все биты
                    }
                    else
                    {
                        // Works on a copy, so the stored array is not handed to the formatter.
                        data = new byte[this._savedWrongDecodedArray.Length];
                        Array.Copy(this._savedWrongDecodedArray, data, data.Length);
                    }
                    // The cached field is overwritten on every read; nothing is reused between
                    // calls.
                    this.binaryString = HexString.GetBinaryString(data);
                }
                catch (Exception e) { this.binaryString = "[" + e.Message + "]"; }
                return this.binaryString;
            }
        }

        /// <summary>
        /// указывает, какую часть таггов семейства EPCtagEngineering надо обнулить
        /// для точнгого change config тега
        /// </summary>
        public virtual bool GetEncodingBitRange(ref MemoryBankBitRange range) { return false; }

        public abstract string GetTypeName();

        /// <summary>
        /// Код, описывающий датаграмму, в том числе и для вывода в BinaryString.
        /// </summary>
        /// <param name="alignToWords">для полной декодировки тега, epc надо портировать в MSG биты с round up
        /// для того, чтобы пустые разряды в epc тэге обрабатывались корректно</param>
        public abstract byte[] Encode(bool alignToWords);

        public byte[] Encode()
        {
            // Same as Encode(true), the word-aligned form.
            return Encode(true);
        }

        public static ObjectIdentity Decode(string tagId, ushort pc)
        {
            ObjectIdentity epc;
            // The EPCglobal-compliant bit of the PC word selects GS1 decoding with the attribute
            // bits; otherwise ISO decoding with the AFI is used.
            var pcField = RfidTag.EPCUII_BANK.PC_FIELD.Decode(pc);
            if (pcField.EPCGlobalCompliant)
                epc = GS1.Epc.Decode(tagId, pcField.AttributeBits, false);
            else
                epc = ISO.Uii.Decode(tagId, pcField.AFI, false);
            epc.rawTagId = tagId;
            return epc;
        }

        #region generic decoding
        private delegate ObjectIdentity GessDecodeDelegate(string tagid, ushort abits, bool throwexception);

        /// <summary>
        /// Both decoders take the ushort as a cast value, attribute bits for GS1 or AFI for ISO,
        /// plus a flag that asks them not to throw.
        /// </summary>
        private static GessDecodeDelegate[] _gessDecodeDelegateArray = new GessDecodeDelegate[] {
            delegate(string tagid, ushort abits, bool throwexception) { return GS1.Epc.Decode(tagid, (GS1.AttributeBits)abits, throwexception); },
            delegate(string tagid, ushort afi, bool throwexception) { return ISO.Uii.Decode(tagid, (ISO.Afi)afi, throwexception); }
        };

        public static ObjectIdentity Decode(string tagId)
        {
            // Null or empty input goes through the PC path with a zero word.
            if (string.IsNullOrEmpty(tagId))
                return Decode(tagId, 0);
            // A local copy is made so the swap below never reorders the shared static array.
            GessDecodeDelegate[] decoders = new GessDecodeDelegate[] { _gessDecodeDelegateArray[0], _gessDecodeDelegateArray[1] };
            // IDs beginning with "30" try GS1 first; any other prefix tries ISO first.
            if (!tagId.StartsWith("30"))
            {
                GessDecodeDelegate d = decoders[0]; decoders[0] = decoders[1]; decoders[1] = d;
            }
            ObjectIdentity failed = null;
            for (int i = 0; i < decoders.Length; i++)
            {
                try
                {
                    // A zero is passed for attribute bits or AFI. Exceptions are swallowed, and
                    // the next decoder is then tried.
                    ObjectIdentity epc = decoders[i](tagId, 0, false);
                    if (epc != null && epc.IsValid)
                    {
                        epc.rawTagId = tagId;
                        return epc;
                    }
                    // Holds the latest result that was not valid, which is returned when no
                    // decoder succeeds.
                    failed = epc;
                }
                catch { /*pass*/ }
            }
            failed.rawTagId = tagId;
            return failed;
        }
        #endregion
        #region Correcting wrongly decoded EPC

        /// <summary>
        /// Set by subclasses when stored bytes should be displayed in place of a fresh encoding.
        /// </summary>
        private byte[] _savedWrongDecodedArray;
        protected void SaveWrongDecodedArray(byte[] data)
        {
            this._savedWrongDecodedArray = data;
        }
        protected void ClearWrongDecodedArray() { _savedWrongDecodedArray = null; }
        [ComVisible(false)]
        internal virtual void CorrectOldWrongEncoded() { }
        #endregion
    }
}
