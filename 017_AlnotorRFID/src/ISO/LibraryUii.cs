/*
 * Represents an ISO 28560 library item identifier carried in the EPC bank: a primary item id, an
 * optional owner ISIL and an optional type of usage, under an application family identifier that
 * defaults to Afi.LibraryItem. Encode writes these as data elements of a non-directory ISO 28560
 * memory bank and returns its bytes. Decode builds an instance back from an already decoded memory
 * bank. An instance is valid only while its item id is non-empty, and Encode re-checks this
 * because the properties can change after construction.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Alnotor.RFID.ISO
{
    /// <summary>
    /// Universal Item Identifier for library items as defined in ISO28560
    /// </summary>
    public class LibraryUii : Uii
    {
        /// <summary>
        /// Creates new instance of LibraryUii
        /// </summary>
        /// <param name="itemIdentifier">Primary item identifier</param>
        public LibraryUii()
            : this(null) { }

        public LibraryUii(string itemIdentifier)
            : this(itemIdentifier, null, null, Afi.LibraryItem) { }

        public LibraryUii(string itemIdentifier, string isil)
            : this(itemIdentifier, isil, null, Afi.LibraryItem) { }

        public LibraryUii(string itemIdentifier, string isil, Afi afi)
            : this(itemIdentifier, isil, null, afi) { }

        /// <summary>
        /// The other constructors chain here; a null or empty itemIdentifier leaves IsValid false,
        /// so new LibraryUii() is invalid.
        /// </summary>
        public LibraryUii(string itemIdentifier, string isil, TypeOfUsage tou, Afi afi)
            : base(afi)
        {
            ItemId = itemIdentifier;
            this.ISIL = isil;
            this.TypeOfUsage = tou;

            IsValid = !string.IsNullOrEmpty(itemIdentifier);
        }

        public override string GetTypeName()
        {
            return SR.UII_LibraryItem;
        }

        [RfidField(RfidBankId.EPC)]
        public string ItemId
        {
            get;
            set;
        }

        /// <summary>
        /// Alias for ItemId; reading or writing either one uses the same value.
        /// </summary>
        [Obsolete, EditorBrowsable(EditorBrowsableState.Never)]
        public string PrimaryItemIdentifier
        {
            get { return ItemId; }
            set { ItemId = value; }
        }

        [RfidField(RfidBankId.EPC)]
        public string ISIL
        {
            get;
            set;
        }

        [RfidField(RfidBankId.EPC)]
        public TypeOfUsage TypeOfUsage
        {
            get;
            set;
        }

        /// <summary>
        /// Joins the parts that are present with '+' in the order ISIL, item id, usage description:
        /// ISIL "AB" with item "123" and no usage gives "AB+123". Uii.Equals and GetHashCode
        /// compare this string.
        /// </summary>
        public override string Value
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                if (!string.IsNullOrEmpty(ISIL))
                    sb.Append(ISIL);

                if (!string.IsNullOrEmpty(ItemId))
                {
                    if (sb.Length > 0) sb.Append('+');
                    sb.Append(ItemId);
                }

                if (TypeOfUsage != null)
                {
                    if (sb.Length > 0) sb.Append('+');
                    sb.Append(TypeOfUsage.UsageDescription);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns an empty array rather than throwing when there is no item id.
        /// </summary>
        public override byte[] Encode(bool alignToWords)
        {
            this.IsValid = !string.IsNullOrEmpty(this.ItemId);
            if (!this.IsValid)
                return new byte[0];

            var memBank = new MemoryBank(new MemoryBank.BinaryCoding.DSFID() { AccessMethod = DSFID.AccessMethod.NonDirectory, DataFormat = DSFID.DataFormat.Iso28560 });

            memBank.DataElements[RelativeOids.ISO28560.PrimaryItemIdentifier] = ItemId;

            if (!string.IsNullOrEmpty(ISIL))
                memBank.DataElements[RelativeOids.ISO28560.ISIL_OwnerInstitution] = ISIL;

            // Stored as two upper-case hex digits of the full code: class 1, usage 1 gives 0x11,
            // written as "11". Decode parses it back with HexNumber.
            if (TypeOfUsage != null)
                memBank.DataElements[RelativeOids.ISO28560.TypeOfUsage] = TypeOfUsage.FullCode.ToString("X2");

            // The second argument is true whenever the AFI is not LibraryItem.
            return memBank.Encode(alignToWords, this.AFI != Afi.LibraryItem);
        }

        /// <summary>
        /// An unregistered usage code yields a null TypeOfUsage rather than an error. Text that is
        /// not hex, or exceeds a byte, makes byte.Parse throw. Any error text from the memory bank
        /// is kept as the warning string.
        /// </summary>
        internal static LibraryUii Decode(MemoryBank memoryBank, Afi afi)
        {
            var item = memoryBank.DataElements[RelativeOids.ISO28560.PrimaryItemIdentifier];
            var owner = memoryBank.DataElements[RelativeOids.ISO28560.ISIL_OwnerInstitution];

            var uii = new LibraryUii(item, owner, afi);

            string tou = memoryBank.DataElements[RelativeOids.ISO28560.TypeOfUsage];
            if (!string.IsNullOrEmpty(tou))
                uii.TypeOfUsage = TypeOfUsage.Get(byte.Parse(tou, System.Globalization.NumberStyles.HexNumber));

            uii.warningString = memoryBank.ErrorString;

            return uii;
        }

        /// <summary>
        /// Produces the localized type name followed by the usage description, "#" plus the item id
        /// and "ISIL=" plus the owner, each only when present.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(SR.UII_LibraryItem);

            if (TypeOfUsage != null)
                sb.Append(", ").Append(TypeOfUsage.UsageDescription);

            if (!string.IsNullOrEmpty(ItemId))
                sb.Append(", #").Append(ItemId);

            if (!string.IsNullOrEmpty(ISIL))
                sb.Append(", ISIL=").Append(ISIL);

            return sb.ToString();
        }
    }

}
