/*
 * Base type for decoded item identifiers: each subclass supplies a Value string, and equality
 * compares that string without regard to case. The Decode overloads turn hex text or bytes into a
 * BitStream and all end in one method that picks the decoder. It uses the library format when the
 * caller gives the library AFI, the EANUCC decoder when the stream starts with its header, and
 * otherwise a generic memory bank decode dispatched on the data format. Failures come back as an
 * error instance carrying the message in brackets, unless the caller asks for exceptions.
 */
using System;
using Alnotor.RFID.ISO;

namespace Alnotor.RFID.ISO
{
    public abstract class Uii: ObjectIdentity
    {
        public abstract string Value { get; }

        /// <summary>
        /// FromError("bad data") gives an invalid UII whose Value is "[bad data]".
        /// </summary>
        public static Uii FromError(string error) => new ErrorneousUii(error);

        protected Uii(Afi afi)
            : base()
        {
            AFI = afi;
        }

        public override string GetTypeName()
        {
            return "UII";
        }

        /// <summary>
        /// Application family identifier
        /// </summary>
        [RfidField(RfidBankId.EPC, offset: 24, length: 8)]
        public Afi AFI { get; set; }

        /// <summary>
        /// These shortcuts default to Afi.Unknown and return error instances rather than throwing.
        /// </summary>
        public static Uii Decode(byte[] bytes)
        {
            return Decode(bytes, Afi.Unknown, false);
        }

        public static Uii Decode(string hexUII)
        {
            return Decode(hexUII, false);
        }

        public static Uii Decode(string hexUII, bool throwException)
        {
            return Decode(hexUII, Afi.Unknown, throwException);
        }

        public static Uii Decode(string hexUII, Afi afi, bool throwException)
        {
            return Decode(new BitStream(hexUII), afi, throwException);
        }

        public static Uii Decode(byte[] bytes, Afi afi, bool throwException)
        {
            return Decode(new BitStream(bytes), afi, throwException);
        }

        public static Uii Decode(BitStream stream, Afi afi, bool throwException)
        {
            // Exceptions from any decoder are rethrown with their stack when throwException is
            // set; otherwise they become an error instance carrying their message.
            try
            {
                // With the library AFI the stream is decoded directly in the non-directory ISO
                // 28560 layout, and no EANUCC header check is made.
                if (afi == Afi.LibraryItem)
                {
                    // An invalid memory bank is returned as an error instance even when
                    // throwException is true, because no exception is raised for it.
                    var memBank = MemoryBank.Decode(stream, DSFID.AccessMethod.NonDirectory, DSFID.DataFormat.Iso28560);

                    // get the possible Uii from the EPC and return it
                    if (!memBank.IsValid)
                        return FromError(memBank.ErrorString);

                    return LibraryUii.Decode(memBank, afi);
                }
                else if (EANUCC.IsEANUCC_Header(stream))
                {
                    return EANUCC.Decode(stream, afi);
                }
                else
                {
                    var memBank = MemoryBank.Decode(stream);

                    // As above, an invalid bank becomes an error instance without throwing.
                    if (!memBank.IsValid)
                        return FromError(memBank.ErrorString);

                    // Data formats other than these three raise NotSupportedException, which the
                    // catch turns into an error instance unless throwException is set.
                    if (memBank.DSFID.DataFormat == DSFID.DataFormat.Iso28560)
                    {
                        // that's a definitely ISIL:EANUCCGS1 package
                        return LibraryUii.Decode(memBank, afi);
                    }
                    else if (memBank.DSFID.DataFormat == DSFID.DataFormat.Di || memBank.DSFID.DataFormat == DSFID.DataFormat.AnsiDiMappingTable)
                    {
                        // that's a definitely ANSI Backtagging package
                        return ANSI.AnsiUii.Decode(memBank, afi);
                    }
                    else
                        throw new NotSupportedException(); // this should never happen
                }
            }
            catch (Exception e)
            {
                // throw the original exception, conserving the stack, if needed. otherwise, return an error
                if (throwException)
                    throw;
                else
                    return FromError(e.Message);
            }
        }

        /// <summary>
        /// Objects that are not Uii fall back to base equality; two Uii with values "AB+123" and
        /// "ab+123" are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var uii = obj as Uii;
            if (uii == null)
                return base.Equals(obj);

            return string.Equals(uii.Value, Value, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Hashes the lowercased Value so that values equal under the case-insensitive Equals
            // share a hash; a null Value hashes to 0.
            if (Value != null)
                return Value.ToLower().GetHashCode();
            else
                return 0;
        }

        /// <summary>
        /// Stands for a failed decode: its AFI is Unknown, IsValid is false, Value is the bracketed
        /// message and Encode returns no bytes.
        /// </summary>
        class ErrorneousUii : Uii
        {
            public ErrorneousUii(string error)
                : base(Afi.Unknown)
            {
                errorString = "[" + error + "]";
                IsValid = false;
            }

            public override string Value { get { return errorString; } }

            public override byte[] Encode(bool alignToWords)
            {
                return new byte[0];
            }

        }

    }
}
