/*
 * Describes a tag field located by bank, bit offset and length, reachable on an RfidTag through a
 * property path, and carrying the where conditions a command must add when it touches the field.
 * Fields form a tree through Parent: the constructor copies the parent's conditions, and
 * LateBindWheres later binds names and picks up parent conditions added since then. Encoding uses
 * an optional custom handler first and otherwise type-based rules, and decoding uses its optional
 * handler or a raw read, while tag values are read and written by reflection over FieldPath.
 * KnownAnsiRfidField swaps that reflection for lookups in an ANSI UII by relative OID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Alnotor.RFID.ISO;

namespace Alnotor.RFID
{
    public class KnownRfidField : RfidField
    {
        public KnownRfidField(
            string fieldPath, RfidBankId bankId, int fromBit, int lengthInBits,
            params RfidCommandWhereParam[] where) : this(null, fieldPath, bankId, fromBit, lengthInBits, null, null, where)
        {
        }

        public KnownRfidField(
            KnownRfidField parent,
            string fieldPath, RfidBankId bankId, int fromBit, int lengthInBits,
            params RfidCommandWhereParam[] where) :
            this(parent, fieldPath, bankId, fromBit, lengthInBits, null, null, where)
        {
        }

        //--------------------------------------

        private RfidCommandParamCollection<RfidCommandReadParam> readBeforeWrites = new RfidCommandParamCollection<RfidCommandReadParam>();
        private RfidCommandParamCollection<RfidCommandWhereParam> _where = new RfidCommandParamCollection<RfidCommandWhereParam>();

        private RfidFieldCustomEncodeHandler customEncode;
        private RfidFieldCustomDecodeHandler customDecode;

        public KnownRfidField(
            KnownRfidField parent,
            string fieldPath, RfidBankId bankId, int fromBit, int lengthInBits,
            RfidFieldCustomEncodeHandler encode, RfidFieldCustomDecodeHandler decode,
            params RfidCommandWhereParam[] where)
            : base(bankId, fromBit, lengthInBits)
        {
            // FieldPath is mandatory because it is both the reflection path into RfidTag and the
            // key KnownRfidFields looks fields up by.
            if (String.IsNullOrEmpty(fieldPath))
            {
                throw new ArgumentException("fieldPath");
            }

            this.Parent = parent;
            this.FieldPath = fieldPath;

            // Own conditions are added before inherited ones, so the field's own where params come
            // first in Where.
            _where.AddRange(where);

            customEncode = encode;
            customDecode = decode;

            if (parent != null)
            {
                _where.AddRange(parent._where);
            }
        }

        public KnownRfidField Parent { get; private set; }
        public string FieldPath { get; private set; }

        //---------------------------------------------

        public override void Encode(BitStream stream, object value)
        {
            // Order matters: a custom handler beats every type rule, ObjectIdentity is checked
            // before IBinaryEncodable, and a string is treated as hex whose bytes are rotated
            // before writing. A value that matches no rule on a field that is not fixed writes
            // nothing.
            if (customEncode != null)
            {
                customEncode.Invoke(stream, value);
            }
            else if (value is ObjectIdentity)
            {
                stream.Write(new RfidTag.EPCUII_BANK(value as ObjectIdentity).Encode());
            }
            else if (value is IBinaryEncodable)
            {
                stream.Write((value as IBinaryEncodable).Encode());
            }
            else if (value is String)
            {
                stream.Write(BitStream.RotateBytes(HexString.GetBytes(value as string)));
            }
            else if (IsFixed)
            {
                // A fixed field with a null or non-primitive value throws NotSupportedException; a
                // primitive is widened to Int64 and written in LengthInBits bits.
                if (value != null && value.GetType().IsPrimitive)
                {
                    stream.Write(Convert.ToInt64(value), LengthInBits);
                }
                else { throw new NotSupportedException(); }
            }
        }

        public override object Decode(BitStream stream)
        {
            if (customDecode != null)
            {
                return customDecode.Invoke(stream);
            }

            // Without a custom handler the raw LengthInBits bits are returned undecoded.
            return stream.Read(LengthInBits);
        }

        public override object GetValue(RfidTag tag)
        {
            return Reflection.GetPath(FieldPath, tag);
        }
        public override void SetValue(RfidTag tag, object value)
        {
            Reflection.SetPath(FieldPath, tag, value);
        }


        public RfidCommandParamCollection<RfidCommandReadParam> ReadBeforeWrites
        {
            get { return readBeforeWrites; }
        }

        public RfidCommandParamCollection<RfidCommandWhereParam> Where
        {
            get { return _where; }
        }

        /// <summary>
        /// Run once all fields exist: the constructor copied the parent's list as it stood then,
        /// and this adds entries the parent gained since, skipping any Where already contains.
        /// </summary>
        internal void LateBindWheres()
        {
            foreach (var w in _where)
            {
                w.LateBindName();
            }

            if (Parent != null)
            {
                foreach (var parent_w in Parent._where)
                {
                    if (!_where.Contains(parent_w))
                    {
                        _where.Add(parent_w);
                    }
                }
            }
        }

        public override string ToString()
        {
            return FieldPath;
        }
    }

    internal class KnownAnsiRfidField : KnownRfidField
    {
        private RelativeOid oid;

        /// <summary>
        /// Placed under the Uii field with path "uii." plus the OID name and an open-ended length,
        /// so the constructor gives it Uii's where conditions.
        /// </summary>
        public KnownAnsiRfidField(RelativeOid oid)
            : base(
            KnownRfidFields.Uii, "uii." + oid.Name,
            RfidBankId.EPC, RfidTag.EPCUII_BANK.EpcUiiOffset, -1)
        {
            this.oid = oid;
        }

        /// <summary>
        /// Both accessors cast tag.UII to AnsiUii, so a tag whose UII is another type raises
        /// InvalidCastException; SetValue stores the value as a string.
        /// </summary>
        public override object GetValue(RfidTag tag)
        {
            return ((ANSI.AnsiUii)tag.UII)[oid];
        }

        public override void SetValue(RfidTag tag, object value)
        {
            ((ANSI.AnsiUii)tag.UII)[oid] = Convert.ToString(value);
        }
    }
}
