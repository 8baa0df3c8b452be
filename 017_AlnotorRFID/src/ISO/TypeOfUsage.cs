/*
 * Keeps a registry of type-of-usage values, each a class code and a usage code packed into one
 * byte, with the class in the high four bits and the usage in the low four. The known values are
 * static fields whose constructors add themselves to the registry, and Get looks entries up by
 * that byte or by the two codes. An entry flagged as the default for its class also fills the
 * remaining usage codes of that class up to 15 with unnamed entries sharing its description, so
 * classes 0 to 9 each resolve every usage code from 0 to 15.
 */
using System.Collections.Generic;

namespace Alnotor.RFID.ISO
{
    /// <summary>
    /// Values for type of usage element
    /// </summary>
    public class TypeOfUsage
    {
        /// <summary>
        /// Must stay declared before the known usages: static fields initialize in text order, and
        /// each constructor below adds to this dictionary.
        /// </summary>
        static Dictionary<byte, TypeOfUsage> typesOfUsage = new Dictionary<byte, TypeOfUsage>();

        internal TypeOfUsage(int classCode, string className, int usageCode, string usageDescription)
            : this(classCode, className, usageCode, usageDescription, false)
        { }

        /// <summary>
        /// Dictionary.Add throws on a full code that is already registered, so two declarations
        /// with the same class and usage code would fail type initialization.
        /// AcquisitionItem_FutureUse (class 0, usage 3, default) also registers usages 4 to 15 of
        /// class 0.
        /// </summary>
        internal TypeOfUsage(int classCode, string className, int usageCode, string usageDescription, bool _default)
        {
            ClassCode = classCode;
            ClassName = className;
            UsageCode = usageCode;
            UsageDescription = usageDescription;

            typesOfUsage.Add(this.FullCode, this);

            // The loop stops at 15 because the usage code has only four bits; a higher usage would
            // spill into the class bits.
            if (_default)
                for (int usage = usageCode + 1; usage <= 15; usage++)
                    new TypeOfUsage(classCode, className, usage, usageDescription);
        }

        #region Known usages

        public readonly static TypeOfUsage AcquisitionItem_Unspecified = new TypeOfUsage(0, "Acquisition item", 0, "Acquisition item, unspecified");
        public readonly static TypeOfUsage AcquisitionItem_AutomatedProcess = new TypeOfUsage(0, "Acquisition item", 1, "Acquisition item, automated process");
        public readonly static TypeOfUsage AcquisitionItem_ManualProcess = new TypeOfUsage(0, "Acquisition item", 2, "Acquisition item, manual process");
        public readonly static TypeOfUsage AcquisitionItem_FutureUse = new TypeOfUsage(0, "Acquisition item", 3, "Acquisition item, for future use within the class", true);

        public readonly static TypeOfUsage ItemForCirculation_Unspecified = new TypeOfUsage(1, "Item for circulation", 0, "Circulating item, unspecified");
        public readonly static TypeOfUsage ItemForCirculation_ForAutomaticSorting = new TypeOfUsage(1, "Item for circulation", 1, "Circulating item, for automatic sorting");
        public readonly static TypeOfUsage ItemForCirculation_NotForAutomaticSorting = new TypeOfUsage(1, "Item for circulation", 2, "Circulating item, not for automatic sorting");
        public readonly static TypeOfUsage ItemForCirculation_FutureUse = new TypeOfUsage(1, "Item for circulation", 3, "Circulating item, for future use within the class", true);

        public readonly static TypeOfUsage ItemNotForCirculation_Unspecified = new TypeOfUsage(2, "Item not for circulation", 0, "Non-circulating item, unspecified");
        public readonly static TypeOfUsage ItemNotForCirculation_FutureUse = new TypeOfUsage(2, "Item not for circulation", 1, "Non-circulating item, for future use within the class", true);

        public readonly static TypeOfUsage ForLocalUse_Unspecified = new TypeOfUsage(3, "For local use", 0, "For local use, unspecified sub-class");
        public readonly static TypeOfUsage ForLocalUse_FutureUse = new TypeOfUsage(3, "For local use", 1, "For local use, for future use within the class", true);

        /// <summary>
        /// Class 4 has the same class name as class 3 but a different class code, so its full codes
        /// do not collide.
        /// </summary>
        public readonly static TypeOfUsage ForLocalUse2_Unspecified = new TypeOfUsage(4, "For local use", 0, "For local use, unspecified sub-class");
        public readonly static TypeOfUsage ForLocalUse2_FutureUse = new TypeOfUsage(4, "For local use", 1, "For local use, for future use within the class", true);

        public readonly static TypeOfUsage ForFutureUse_Unspecified = new TypeOfUsage(5, "For future use", 0, "For future use, unspecified");
        public readonly static TypeOfUsage ForFutureUse_FutureUse = new TypeOfUsage(5, "For future use", 1, "For future use within the class", true);

        /// <summary>
        /// As a default at usage 0, this single entry covers all codes 0x60 to 0x6F.
        /// </summary>
        public readonly static TypeOfUsage NoInformation = new TypeOfUsage(6, "No information about usage", 0, "No information", true);

        public readonly static TypeOfUsage DiscardedItem_Unspecified = new TypeOfUsage(7, "Discarded item", 0, "Discarded item, unspecified");
        public readonly static TypeOfUsage DiscardedItem_ForSale = new TypeOfUsage(7, "Discarded item", 1, "Discarded item, for sale");
        public readonly static TypeOfUsage DiscardedItem_Sold = new TypeOfUsage(7, "Discarded item", 2, "Discarded item, sold");
        public readonly static TypeOfUsage DiscardedItem_ForDisposal = new TypeOfUsage(7, "Discarded item", 3, "Discarded item, for disposal");
        public readonly static TypeOfUsage DiscardedItem_FutureUse = new TypeOfUsage(7, "Discarded item", 4, "Discarded item, for future use within the class", true);

        public readonly static TypeOfUsage PatronCard_Unspecified = new TypeOfUsage(8, "Patron card", 0, "Patron card, unspecified");
        public readonly static TypeOfUsage PatronCard_Adult = new TypeOfUsage(8, "Patron card", 1, "Patron card, adult borrower");
        public readonly static TypeOfUsage PatronCard_Young = new TypeOfUsage(8, "Patron card", 2, "Patron card, young adult borrower");
        public readonly static TypeOfUsage PatronCard_Child = new TypeOfUsage(8, "Patron card", 3, "Patron card, standard child borrower");
        public readonly static TypeOfUsage PatronCard_FutureUse = new TypeOfUsage(8, "Patron card", 4, "Patron card, for future use within the class", true);

        public readonly static TypeOfUsage LibraryEquipment_Unspecified = new TypeOfUsage(9, "Library equipment", 0, "Library equipment, unspecified");
        public readonly static TypeOfUsage LibraryEquipment_PersonalComputer = new TypeOfUsage(9, "Library equipment", 1, "Personal computer");
        public readonly static TypeOfUsage LibraryEquipment_VideoProjector = new TypeOfUsage(9, "Library equipment", 2, "Video projector");
        public readonly static TypeOfUsage LibraryEquipment_OverheadProjector = new TypeOfUsage(9, "Library equipment", 3, "Overhead projector");
        public readonly static TypeOfUsage LibraryEquipment_Whiteboard = new TypeOfUsage(9, "Library equipment", 4, "Whiteboard");
        public readonly static TypeOfUsage LibraryEquipment_FutureUse = new TypeOfUsage(9, "Library equipment", 5, "Library equipment, for future use within the class", true);

        #endregion

        /// <summary>
        /// Returns null for codes that nothing registered, such as 0xA0, since the known classes
        /// stop at 9.
        /// </summary>
        public static TypeOfUsage Get(byte fullCode)
        {
            TypeOfUsage usage;
            if (typesOfUsage.TryGetValue(fullCode, out usage))
                return usage;
            else
                return null;
        }

        public static TypeOfUsage Get(int classCode, int usageCode)
        {
            return Get(GetFullCode(classCode, usageCode));
        }

        public int ClassCode { get; private set; }
        public string ClassName { get; private set; }

        public int UsageCode { get; private set; }
        public string UsageDescription { get; private set; }

        internal byte FullCode { get { return GetFullCode(ClassCode, UsageCode); } }

        /// <summary>
        /// Class 7, usage 3: (7 &lt;&lt; 4) | 3 = 0x73 = 115. The byte cast keeps only the low
        /// eight bits, so classes above 15 do not get distinct codes.
        /// </summary>
        static byte GetFullCode(int classCode, int usageCode)
        {
            return (byte)((classCode << 4) | usageCode);
        }

    }
}
