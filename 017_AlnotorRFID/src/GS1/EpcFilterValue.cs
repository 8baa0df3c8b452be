using Alnotor.RFID.Properties;
using System;
using System.Collections.Generic;
namespace Alnotor.RFID.GS1
{
    /// <summary>
    /// Value that represents the filter for a scheme type.
    /// </summary>
    public class EpcFilterValue
    {
        private static Dictionary<Key, EpcFilterValue> values = new Dictionary<Key, EpcFilterValue>();

        /// <summary>
        /// All others
        /// </summary>
        public static readonly EpcFilterValue SGTIN_AllOthers = new EpcFilterValue(EpcScheme.SGTIN, 0, "All Others", SR.SGTIN_AllOthers);

        /// <summary>
        /// Point Of Sale (POS) Trade Item
        /// </summary>
        public static readonly EpcFilterValue SGTIN_PointOfSaleTradeItem = new EpcFilterValue(EpcScheme.SGTIN, 1, "Point Of Sale (POS) Trade Item", SR.SGTIN_PointOfSaleTradeItem);

        /// <summary>
        /// Full Case for Transport
        /// </summary>
        public static readonly EpcFilterValue SGTIN_FullCaseForTransport = new EpcFilterValue(EpcScheme.SGTIN, 2, "Full Case for Transport", SR.SGTIN_FullCaseForTransport);

        /// <summary>
        /// Reserved (see Section 10.1)
        /// </summary>
        public static readonly EpcFilterValue SGTIN_Reserved1 = new EpcFilterValue(EpcScheme.SGTIN, 3, "Reserved (see Section 10.1)", SR.SGTIN_Reserved1);

        /// <summary>
        /// Pack Trade Item Grouping for Handling Inner
        /// </summary>
        public static readonly EpcFilterValue SGTIN_PackTradeItemGrouping = new EpcFilterValue(EpcScheme.SGTIN, 4, "Pack Trade Item Grouping for Handling Inner", SR.SGTIN_PackTradeItemGrouping);

        /// <summary>
        /// BReserved (see Section 10.1)
        /// </summary>
        public static readonly EpcFilterValue SGTIN_Reserved2 = new EpcFilterValue(EpcScheme.SGTIN, 5, "Reserved (see Section 10.1)", SR.SGTIN_Reserved2);

        /// <summary>
        /// Unit Load (see Section 10.1)
        /// </summary>
        public static readonly EpcFilterValue SGTIN_UnitLoad = new EpcFilterValue(EpcScheme.SGTIN, 6, "Unit Load (see Section 10.1)", SR.SGTIN_UnitLoad);

        /// <summary>
        /// Unit inside Trade Item or component inside a product not intended for individual sale
        /// </summary>
        public static readonly EpcFilterValue SGTIN_UnitInsideTradeItem = new EpcFilterValue(EpcScheme.SGTIN, 7, "Unit inside Trade Item or component inside a product not intended for individual sale", SR.SGTIN_UnitInsideTradeItem);

        /// <summary>
        /// All others
        /// </summary>
        public static readonly EpcFilterValue GDTI_AllOthers = new EpcFilterValue(EpcScheme.GDTI, 0, "All Others", SR.SGTIN_AllOthers);

        /// <summary>
        /// Reserved (see Section 10.1)
        /// </summary>
        public static readonly EpcFilterValue GDTI_Reserved = new EpcFilterValue(EpcScheme.GDTI, 1, "Reserved (see Section 10.1)", SR.SGTIN_Reserved1);

        /// <summary>
        /// All others
        /// </summary>
        public static readonly EpcFilterValue SSCC_AllOthers = new EpcFilterValue(EpcScheme.SSCC, 0, "All Others", SR.SGTIN_AllOthers);

        /// <summary>
        /// Reserved (see Section 10.1)
        /// </summary>
        public static readonly EpcFilterValue SSCC_Reserved = new EpcFilterValue(EpcScheme.SSCC, 1, "Reserved (see Section 10.1)", SR.SGTIN_Reserved1);

        /// <summary>
        /// Full Case for Transport
        /// </summary>
        public static readonly EpcFilterValue SSCC_FullCaseForTransport = new EpcFilterValue(EpcScheme.SSCC, 2, "Full Case for Transport", SR.SGTIN_FullCaseForTransport);

        /// <summary>
        /// Unit Load (see Section 10.1)
        /// </summary>
        public static readonly EpcFilterValue SSCC_UnitLoad = new EpcFilterValue(EpcScheme.SSCC, 6, "Unit Load (see Section 10.1)", SR.SGTIN_UnitLoad);

        /// <summary>
        /// Primary key type 
        /// </summary>
        private struct Key
        {
            private EpcScheme scheme;
            private byte value;

            public Key(EpcScheme scheme, byte value)
            {
                this.value=value;
                this.scheme=scheme;
            }

            public override int GetHashCode()
            {
                return scheme.GetHashCode()^value.GetHashCode();
            }
        }

        private EpcScheme epcScheme;
        private byte value;
        private string type;
        private string displayName;

        internal EpcFilterValue(EpcScheme scheme, byte value, string type, string displayName)
        {
            this.epcScheme = scheme;
            this.value = value;
            this.type = type;
            this.displayName = displayName;
            values[new Key(scheme, value)]=this;
        }

        /// <summary>
        /// Current <see cref="EpcScheme"/>.
        /// </summary>
        public EpcScheme EpcScheme
        {
            get { return epcScheme; }
        }

        /// <summary>
        /// Value of filter.
        /// </summary>
        public byte Value
        {
            get { return value; }
        }

        /// <summary>
        /// Value type.
        /// </summary>
        public string Type
        {
            get { return type; }
        }

        /// <summary>
        /// Display name.
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
        }

        /// <summary>
        /// Searches value.
        /// </summary>
        public static EpcFilterValue GetValue(EpcScheme scheme, byte value)
        {
            EpcFilterValue result;
            if (values.TryGetValue(new Key(scheme, value), out result))
            {
                return result;
            }
            return new EpcFilterValue(scheme, value, "[Invalid]", SR.Invalid);
        }

        /// <summary>
        /// Uses for comparing values.
        /// </summary>
        public static implicit operator byte(EpcFilterValue value)
        {
            return value.Value;
        }

        /// <summary>
        /// Uses for equality of values.
        /// </summary>
        public static bool operator ==(EpcFilterValue v1, EpcFilterValue v2)
        {
            if (ReferenceEquals(v1, v2))
            {
                return true;
            }
            if (ReferenceEquals(v1, null) || ReferenceEquals(v2, null))
            {
                return false;
            }
            return Equals(v1.epcScheme, v2.epcScheme) && v1.value == v2.value;
        }

        /// <summary>
        /// Uses for inequality values.
        /// </summary>
        public static bool operator !=(EpcFilterValue v1, EpcFilterValue v2)
        {
            return !(v1 == v2);
        }
    }
}
