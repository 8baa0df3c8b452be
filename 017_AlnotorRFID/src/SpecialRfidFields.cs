/*
 * Defines two EPC-bank fields that report a tag's identity kind as a System.Type rather than as
 * stored data. One field tells EPC identities apart from UII ones, and the other picks among EPC
 * schemes. Reading maps the runtime class of tag.Identity to a Type. Writing replaces tag.Identity
 * with a fresh, empty object of the requested class. Neither field decodes anything from a bit
 * stream.
 */
using Alnotor.Core;
using Alnotor.RFID.BinaryCoding;
using Alnotor.RFID.GS1;
using Alnotor.RFID.ANSI;
using Alnotor.RFID.ISO;

namespace Alnotor.RFID
{
    internal static class SpecialRfidFields
    {
        #region UIIType

        internal class UiiTypeRfidField : KnownRfidField
        {
            public UiiTypeRfidField()
                : base("uii.type", RfidBankId.EPC, 32, 8, new RfidCommandWhereParam("pc.toggle", true))
            {
            }

            public override int Priority
            {
                get
                {
                    return 100;
                }
            }

            /// <summary>
            /// The tests run in the order shown and the first match wins; an identity matching none
            /// of the four is reported as typeof(Uii).
            /// </summary>
            public override object GetValue(RfidTag tag)
            {
                if (tag.Identity is Epc)
                    return typeof(Epc);
                if (tag.Identity is LibraryUii)
                    return typeof(LibraryUii);
                if (tag.Identity is AnsiUii)
                    return typeof(AnsiUii);
                if (tag.Identity is EANUCC)
                    return typeof(EANUCC);

                return typeof(Uii);
            }

            public override void SetValue(RfidTag tag, object value)
            {
                // Types are compared by reference; typeof(Epc) and any unlisted value throw
                // NotSupportedException, and all data held by the old identity is discarded.
                if (value == typeof(LibraryUii))
                    tag.Identity = new LibraryUii();
                else if (value == typeof(AnsiUii))
                    tag.Identity = new AnsiUii();
                else if (value == typeof(EANUCC))
                    tag.Identity = new EANUCC();
                else
                    throw new System.NotSupportedException();
            }

            public override void Encode(BitStream stream, object value)
            {
                // Writes a single bit: 0 for typeof(Epc), 1 for every other value, null included.
                if (value == typeof(Epc))
                    stream.Write(false);
                else
                    stream.Write(true);
            }

            public override object Decode(BitStream stream)
            {
                // field is readonly, don't return any values
                return null;
            }
        }

        #endregion

        #region EpcScheme

        internal class EpcSchemeRfidField : KnownRfidField
        {
            public EpcSchemeRfidField()
                : base("epc.scheme", RfidBankId.EPC, 240, 2, new RfidCommandWhereParam("pc.toggle", true))
            {
            }

            public override int Priority
            {
                get
                {
                    return 100;
                }
            }

            public override object GetValue(RfidTag tag)
            {
                // Subclass checks come before the typeof(Epc) fallback, so any unlisted identity,
                // even a non-EPC one, reports typeof(Epc).
                if (tag.Identity is Epc.Sgtin)
                    return typeof(Epc.Sgtin);
                if (tag.Identity is Epc.Sscc)
                    return typeof(Epc.Sscc);
				if (tag.Identity is Epc.Giai)
					return typeof(Epc.Giai);
				if (tag.Identity is Epc.Gdti)
					return typeof(Epc.Gdti);

				return typeof(Epc);
            }

            public override void SetValue(RfidTag tag, object value)
            {
                // SGTIN is built with scheme version 1, zero company prefix and item reference,
                // and a null serial; the other schemes use parameterless constructors.
                if (value == typeof(Epc.Sgtin))
                    tag.Identity = Epc.FromSGTIN(0x01 /* scheme version */, 0 /* comany prefix */, 0 /* itemRef */, null /* serial */);
                else if (value == typeof(Epc.Sscc))
                    tag.Identity = new Epc.Sscc();
				else if (value == typeof(Epc.Giai))
					tag.Identity = new Epc.Giai();
				else if (value == typeof(Epc.Gdti))
					tag.Identity = new Epc.Gdti();
				else
					throw new System.NotSupportedException();
            }

            /// <summary>
            /// Leaves the stream untouched, unlike the UII type field, which emits one bit.
            /// </summary>
            public override void Encode(BitStream stream, object value)
            {
                // field is readonly, don't encode any values
            }

            public override object Decode(BitStream stream)
            {
                // field is readonly, don't return any values
                return null;
            }
        }

        #endregion
    }
}
