/*
 * Declares the ISO 28560 data element descriptors as static fields of a nested static class. Each
 * is created with its root OID, number and names, and some also get handlers that turn bits into
 * strings and back. Creating each field also registers it with RelativeOid, so the first access to
 * any property here makes every descriptor in the class available to RelativeOid.GetOid. The
 * numbers come from a private enum that starts at 1 and counts up in declaration order.
 */
using System;

namespace Alnotor.RFID.ISO
{
    public class RelativeOids
    {
        public static class ISO28560
        {
            /// <summary>
            /// Created with locking requested; the ISIL descriptor below is the only other one that
            /// requests it.
            /// </summary>
            static RelativeOid primaryItemIdentifier =
                new RelativeOid(RootOid.ISO28560, (int)dataElement_ReativeOID.PrimaryItemIdentifier, "Primary Item Identifier", "Primary Item Identifier", null, null, true);

            /// <summary>
            /// Read and written as an unsigned integer shown in decimal; UInt64.Parse throws on
            /// text that is not a decimal number.
            /// </summary>
            static RelativeOid contentParameter =
                new RelativeOid(RootOid.ISO28560, (int)dataElement_ReativeOID.ContentParameter, "OID Index", "OID Index",
                (bits, length) => MemoryBank.BinaryCoding.ReadInteger(bits, length).ToString(),
                (bits, value) => MemoryBank.BinaryCoding.WriteInteger(bits, UInt64.Parse(value)), false);

            static RelativeOid isil_OwnerInstitution =
                new RelativeOid(RootOid.ISO28560, (int)dataElement_ReativeOID.OwnerInstitution_ISIL, "ISIL (Owner Institution)", "ISIL (Owner Institution)",
                (bits, length) => MemoryBank.BinaryCoding.ReadISIL(bits, length),
                (bits, value) => MemoryBank.BinaryCoding.WriteISIL(bits, value), true);

            /// <summary>
            /// Set information, shelf location, title and GS1 product identifier pass no handlers
            /// and do not request locking.
            /// </summary>
            static RelativeOid setInformation = new RelativeOid(RootOid.ISO28560, (int)dataElement_ReativeOID.SetInformation, "Set Information", "Set Information");

            static RelativeOid shelfLocation = new RelativeOid(RootOid.ISO28560, (int)dataElement_ReativeOID.ShelfLocation, "Shelf Location", "Shelf Location");

            static RelativeOid title = new RelativeOid(RootOid.ISO28560, (int)dataElement_ReativeOID.Title, "Title", "Title");

            /// <summary>
            /// Values are two hex digits, matching the "X2" text LibraryUii writes; Byte.Parse with
            /// HexNumber accepts values up to FF.
            /// </summary>
            static RelativeOid typeOfUsage =
                    new RelativeOid(RootOid.ISO28560, (int)dataElement_ReativeOID.TypeOfUsage, "Type Of Usage", "Type Of Usage",
                    (bits, length) => MemoryBank.BinaryCoding.ReadInteger(bits, length).ToString("X2"),
                    (bits, value) => MemoryBank.BinaryCoding.WriteInteger(bits, Byte.Parse(value, System.Globalization.NumberStyles.HexNumber)), false);

            static RelativeOid gs1_ProductIdentifier = new RelativeOid(RootOid.ISO28560, (int)dataElement_ReativeOID.GS1_ProductIdentifier, "GS1 Product Identifier", "GS1 Product Identifier");


            public static RelativeOid PrimaryItemIdentifier { get { return primaryItemIdentifier; } }
            public static RelativeOid ContentParameter { get { return contentParameter; } }
            public static RelativeOid ISIL_OwnerInstitution { get { return isil_OwnerInstitution; } }
            public static RelativeOid SetInformation { get { return setInformation; } }
            public static RelativeOid ShelfLocation { get { return shelfLocation; } }
            public static RelativeOid Title { get { return title; } }
            public static RelativeOid TypeOfUsage { get { return typeOfUsage; } }
            public static RelativeOid GS1_ProductIdentifier { get { return gs1_ProductIdentifier; } }
            
            /// <summary>
            /// Declaration order sets the numbers: OwnerInstitution_ISIL is 3,
            /// GS1_ProductIdentifier 13 and Title 17. Inserting or reordering members renumbers
            /// every later element. Only eight members have descriptors above.
            /// </summary>
            enum dataElement_ReativeOID
            {
                PrimaryItemIdentifier = 1,
                ContentParameter,
                OwnerInstitution_ISIL,
                SetInformation,
                TypeOfUsage,
                ShelfLocation,
                MediaFormat_ONIX,
                MediaFormat_MARC,
                SupplierIdentifier,
                OrderNumber,
                ILL_BorrowingInstitution_ISIL,
                ILL_BorrowingTransactionNumber,
                GS1_ProductIdentifier,
                AlternativeUniqueItemIdentifier,
                LocalDataA,
                LocalDataB,
                Title,
                ProductIdentifierLocal,
                MediaFormat_Other,
                SupplyChainStage,
                SupplierInvoiceNumber,
                AlternativeItemIdentifier,
                AlternativeOwnerInstitution,
                SubsidiaryOfAnOwnerInstitution,
                AlternativeILL_BorrowingInstitution_ISIL,
                LocalDataC,
            }          
        }
    }
}
