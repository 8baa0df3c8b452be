/*
 * Builds the static catalogue of known tag fields and a case-insensitive lookup by path. A few
 * hand-made fields cover whole banks, EPC and UII identities, chip model and RSSI. The static
 * constructor then walks the bank and identity types by reflection, turning each property marked
 * with RfidFieldAttribute into a child field whose path extends its parent's. Afterwards every
 * public static field property is late-bound and registered, All exposes the finished list
 * read-only, and Get resolves a path string through the same lookup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

using Alnotor.RFID.ISO;

namespace Alnotor.RFID
{
    /// <summary>
    /// Marks a property as a tag field; the bank-only constructor leaves Offset and Length at -1.
    /// </summary>
    internal class RfidFieldAttribute : Attribute
    {
        public RfidFieldAttribute(string alias, RfidBankId bankId, int offset, int length)
        {
            this.Alias = alias;
            this.BankId = bankId;
            this.Offset = offset;
            this.Length = length;
        }

        public RfidFieldAttribute(RfidBankId bankId, int offset, int length)
            : this(null, bankId, offset, length)
        { }

        public RfidFieldAttribute(RfidBankId bankId)
            : this(null, bankId, -1, -1)
        { }


        public string Alias { get; private set; }
        public RfidBankId BankId { get; private set; }
        public int Offset { get; private set; }
        public int Length { get; private set; }

        public MemoryBankBitRange Range
        {
            get { return new MemoryBankBitRange(Offset, Length); }
        }
    }

    public static class KnownRfidFields
    {
        static readonly KnownRfidField tagid = new KnownRfidField(
            "tagid",
            RfidBankId.EPC, RfidTag.EPCUII_BANK.EpcUiiOffset, -1);

        static readonly KnownRfidField reserved = new KnownRfidField(
            "reserved",
            RfidBankId.RESERVED, 0, -1);

        static readonly KnownRfidField epcbank = new KnownRfidField(
            "MB01",
            RfidBankId.EPC, 0, -1);
        static readonly KnownRfidField tid = new KnownRfidField(
            null,
            "TID", RfidBankId.TID, 0, -1);
        static readonly KnownRfidField user = new KnownRfidField(
            "USER",
            RfidBankId.USER, 0, -1);

        /// <summary>
        /// Static field initializers run in textual order, so these handlers must be declared above
        /// epc and uii; otherwise those fields would receive null handlers.
        /// </summary>
        static readonly RfidFieldCustomEncodeHandler uiiEncodeDelegate = (stream, obj) =>
            {
                // EpcUiiBank;!!! It always Write EpcUiiBank
                stream.Write(new RfidTag.EPCUII_BANK((ObjectIdentity)obj).Encode());
            };
        /// <summary>
        /// Consumes the rest of the stream, decodes it as a whole EPC/UII bank and returns just its
        /// EPCUII value.
        /// </summary>
        static readonly RfidFieldCustomDecodeHandler uiiDecodeDelegate = (stream) =>
            {
                return RfidTag.EPCUII_BANK.Decode(stream.ReadToEnd()).EPCUII;
            };

        /// <summary>
        /// epc and uii share bank, offset and codecs; they differ only in the pc.toggle where
        /// condition, false for epc and true for uii.
        /// </summary>
        static readonly KnownRfidField epc = new KnownRfidField(
            null,
            "epc",
            RfidBankId.EPC, RfidTag.EPCUII_BANK.EpcUiiOffset, -1,
            uiiEncodeDelegate,
            uiiDecodeDelegate,
            new RfidCommandWhereParam("pc.toggle", false));

        static readonly KnownRfidField uii = new KnownRfidField(
            null,
            "uii",
            RfidBankId.EPC, RfidTag.EPCUII_BANK.EpcUiiOffset, -1,
            uiiEncodeDelegate,
            uiiDecodeDelegate,
            new RfidCommandWhereParam("pc.toggle", true));

        static readonly RfidFieldCustomEncodeHandler chipEncodeDelegate = (stream, obj) =>
            {
                // A null chip model still fills the field's 32 bits, with zeros.
                if (obj == null)
                {
                    stream.Write(0 /*0x000000*/, 4 * 8);
                    return;
                }

                RfidChipModel chipModel = (RfidChipModel)obj;

                // 8 + 12 + 12 bits make exactly the 4 * 8 bit length declared for the chip field.
                stream.Write(0xE2, 8);

                stream.Write(chipModel.MDID, 12);

                stream.Write(chipModel.TMN, 12);
            };
        static readonly RfidFieldCustomDecodeHandler chipDecodeDelegate = (stream) =>
            {
                return RfidTag.TID_BANK.Decode(stream.ReadToEnd()).ChipModel;
            };

        static readonly KnownRfidField chip = new KnownRfidField(
            null,
            "chipModel",
            RfidBankId.TID, 0, 4 * 8,
            chipEncodeDelegate,
            chipDecodeDelegate);

        static readonly KnownRfidField rssi = new KnownRfidField(
            "rssi",
            RfidBankId.None, 0, 0);

        static readonly SpecialRfidFields.UiiTypeRfidField uiiType =
            new SpecialRfidFields.UiiTypeRfidField();

        static readonly SpecialRfidFields.EpcSchemeRfidField epcScheme =
            new SpecialRfidFields.EpcSchemeRfidField();

        public static KnownRfidField TagId { get { return tagid; } }
        public static KnownRfidField RESERVED { get { return reserved; } }
        public static KnownRfidField EpcBank { get { return epcbank; } }
        public static KnownRfidField TID { get { return tid; } }
        public static KnownRfidField USER { get { return user; } }

        public static KnownRfidField Epc { get { return epc; } }
        public static KnownRfidField Uii { get { return uii; } }

        public static KnownRfidField Chip { get { return chip; } }
        public static KnownRfidField RSSI { get { return rssi; } }
        public static KnownRfidField UiiType { get { return uiiType; } }
        public static KnownRfidField EpcScheme { get { return epcScheme; } }

        private static ReadOnlyCollection<KnownRfidField> all;
        private static Dictionary<string, KnownRfidField> all_lookup = new Dictionary<string, KnownRfidField>();
        private static Dictionary<Type, bool> collectedTypes = new Dictionary<Type, bool>();
        private static Dictionary<string, bool> collectedNames = new Dictionary<string, bool>();

        static KnownRfidFields()
        {
            List<KnownRfidField> list = new List<KnownRfidField>();

            // The same parent may be walked over several types; collectedTypes skips repeated
            // types and collectedNames skips repeated paths, so the first type to claim a path
            // wins. The empty root leaves EPC bank paths unprefixed.
            CollectFields(epcbank, "", typeof(RfidTag.EPCUII_BANK), list);
            CollectFields(tid, "tid", typeof(RfidTag.TID_BANK), list);
            CollectFields(user, "user", typeof(RfidTag.USER_BANK), list);
            CollectFields(reserved, "reserved", typeof(RfidTag.RESERVED_BANK), list);

            CollectFields(epc, "epc", typeof(GS1.Epc), list);
            CollectFields(epc, "epc", typeof(GS1.Epc.Sgtin), list);
            CollectFields(epc, "epc", typeof(GS1.Epc.Sscc), list);

            CollectFields(uii, "uii", typeof(Uii), list);
            CollectFields(uii, "uii", typeof(LibraryUii), list);
            CollectFields(uii, "uii", typeof(ANSI.AnsiUii), list);
            CollectFields(uii, "uii", typeof(ISO.EANUCC), list);


            // Runs after CollectFields, so reflected fields claim their lookup keys first. Only
            // fields exposed as public static properties are late-bound here; All is skipped by
            // name because it is the collection, not a field.
            foreach (PropertyInfo pi in typeof(KnownRfidFields).GetProperties(BindingFlags.Static | BindingFlags.Public))
            {
                if (pi.Name == "All") continue;

                var f = pi.GetValue(null, null) as KnownRfidField;
                if (f != null)
                {
                    f.LateBindWheres();
                    RegisterKnownField(list, f);
                }
            }

            all = new ReadOnlyCollection<KnownRfidField>(list);
        }

        /// <summary>
        /// Every field goes into the list, but the lookup keeps the first field registered for a
        /// lowercased path and ignores later ones.
        /// </summary>
        private static void RegisterKnownField(List<KnownRfidField> all_list, KnownRfidField field)
        {
            all_list.Add(field);

            var lookup = field.FieldPath.ToLower();
            if (!all_lookup.ContainsKey(lookup))
            {
                all_lookup.Add(lookup, field);
            }
        }



        public static ICollection<KnownRfidField> All
        {
            get { return all; }
        }

        private static void CollectFields(KnownRfidField parent, string root, Type type,
            List<KnownRfidField> list)
        {
            // Marking the type before walking its properties stops recursion when a property type
            // leads back to a type already walked.
            if (collectedTypes.ContainsKey(type)) { return; }
            collectedTypes.Add(type, true);

            foreach (PropertyInfo pi in type.GetProperties(
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (!pi.CanRead) { continue; }
                // GetGetMethod() without arguments returns only a public getter, so properties
                // with non-public getters are skipped despite the NonPublic flag.
                if (pi.GetGetMethod() == null) { continue; }

                RfidFieldAttribute attr = Attribute.GetCustomAttribute(pi, typeof(RfidFieldAttribute)) as RfidFieldAttribute;
                if (attr != null)
                {
                    // Root "tid" and property Foo give "tid.Foo"; an empty root gives ".Foo",
                    // trimmed to "Foo".
                    string path = (root + '.' + pi.Name).TrimStart('.');
                    string pathLookup = path.ToLower();
                    if (!collectedNames.ContainsKey(pathLookup))
                    {
                        RfidFieldCustomEncodeHandler fieldEncoder = null;
                        // Optional static methods on the declaring type, named after the property
                        // plus _Encode or _Decode, become the field's custom handlers and are
                        // called through reflection.
                        var encode_mi = type.GetMethod(pi.Name + "_Encode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                        if (encode_mi != null)
                        {
                            fieldEncoder = (stream, value) =>
                            {
                                encode_mi.Invoke(null, new object[] { stream, value });
                            };
                        }

                        RfidFieldCustomDecodeHandler fieldDecoder = null;
                        var decode_mi = type.GetMethod(pi.Name + "_Decode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                        if (decode_mi != null)
                        {
                            fieldDecoder = (stream) =>
                            {
                                return decode_mi.Invoke(null, new object[] { stream });
                            };
                        }

                        KnownRfidField field = new KnownRfidField(
                            parent, path, attr.BankId, attr.Offset, attr.Length,
                            fieldEncoder,
                            fieldDecoder);
                        list.Add(field);
                        // Add cannot collide here: collectedNames holds exactly the keys this
                        // method has added, and the static property fields are registered only
                        // after all walks finish.
                        all_lookup.Add(pathLookup, field);

                        collectedNames.Add(pathLookup, true);

                        // Recurses into the property's type with the new field as parent and its
                        // path as root, producing nested paths such as "tid.Foo.Bar".
                        CollectFields(field, path, pi.PropertyType, list);
                    }
                }
            }
        }

        public static KnownRfidField Get(string path)
        {
            // Null or unknown paths return null; matching ignores case because all keys are stored
            // lowercased.
            if (path == null) { return null; }

            KnownRfidField result;
            if (all_lookup.TryGetValue(path.ToLower(), out result)) { return result; }
            return null;
        }
    }
}
