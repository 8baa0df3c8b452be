/*
 * Moves a library item's identifier, owner ISIL, title, shelf location and set position between
 * plain properties and a USER_BANK keyed by ISO 28560 relative OIDs. FromUSER_BANK reads the
 * elements and splits the set information string into size and index. ToUSER_BANK writes only
 * non-empty strings and packs size and index back into one digit string with FormatSetInformation,
 * which ParseSetInformation reverses. GetDataElements builds the same set of elements as a
 * DataElementCollection.
 */
using System;
using System.Collections.Generic;

namespace Alnotor.RFID.ISO
{
    public class LibraryItem
    {

        public string PrimaryItemIdentifier { get; set; }
        public string ISIL { get; set; }
        public string Title { get; set; }
        public string ShelfLocation { get; set; }
        /// <summary>
        /// SetSize and SetIndex both 0 is the "no set" marker, which FormatSetInformation turns
        /// into null.
        /// </summary>
        public uint SetSize { get; set; }
        public uint SetIndex { get; set; }

        public LibraryItem(){}


        public static LibraryItem FromUSER_BANK(RfidTag.USER_BANK bank)
        {
            if(bank == null)
                throw new ArgumentNullException("bank");


            LibraryItem li = new LibraryItem()
            {
                PrimaryItemIdentifier = bank.DataElements[RelativeOids.ISO28560.PrimaryItemIdentifier],
                ISIL = bank.DataElements[RelativeOids.ISO28560.ISIL_OwnerInstitution],
                Title = bank.DataElements[RelativeOids.ISO28560.Title],
                ShelfLocation = bank.DataElements[RelativeOids.ISO28560.ShelfLocation],

            };

            li.ParseSetInformation(bank.DataElements[RelativeOids.ISO28560.SetInformation]);


            return li;
        }

        /// <summary>
        /// The string is split into two equal halves, size first: "1203" gives SetSize 12 and
        /// SetIndex 3. Null, empty or odd-length input resets both to 0. A half that fails
        /// uint.Parse is ignored and leaves that property unchanged.
        /// </summary>
        private void ParseSetInformation(string setInformation)
        {
            if (string.IsNullOrEmpty(setInformation) || setInformation.Length % 2 > 0)
            {
                SetSize = 0;
                SetIndex = 0;
                return;
            }

            try
            {
                var setInformationSetSize = setInformation.Substring(0, setInformation.Length / 2);
                SetSize = uint.Parse(setInformationSetSize);
            }
            catch{}

            try
            {
                var setInformationSetIndex = setInformation.Substring(setInformation.Length / 2);
                SetIndex = uint.Parse(setInformationSetIndex);
            }
            catch{}
        }

        public RfidTag.USER_BANK ToUSER_BANK()
        {
            var bank = new RfidTag.USER_BANK(RootOid.ISO28560);


            if (!string.IsNullOrEmpty(PrimaryItemIdentifier))
                bank.DataElements[RelativeOids.ISO28560.PrimaryItemIdentifier] = PrimaryItemIdentifier;

            if (!string.IsNullOrEmpty(ISIL))
                bank.DataElements[RelativeOids.ISO28560.ISIL_OwnerInstitution] = ISIL;

            if (!string.IsNullOrEmpty(Title))
                bank.DataElements[RelativeOids.ISO28560.Title] = Title;

            if (!string.IsNullOrEmpty(ShelfLocation))
                bank.DataElements[RelativeOids.ISO28560.ShelfLocation] = ShelfLocation;

            // Always assigned, even when FormatSetInformation returns null because size and index
            // are both 0.
            bank.DataElements[RelativeOids.ISO28560.SetInformation] = FormatSetInformation(SetSize, SetIndex);

            return bank;
        }

        private IEnumerable<DataElement> GetDataElements()
        {
            var data = new DataElementCollection();

            if (!string.IsNullOrEmpty(PrimaryItemIdentifier))
                data.Add(new DataElement(RelativeOids.ISO28560.PrimaryItemIdentifier, PrimaryItemIdentifier));

            if (!string.IsNullOrEmpty(ISIL))
                data.Add(new DataElement(RelativeOids.ISO28560.ISIL_OwnerInstitution, ISIL));

            if (!string.IsNullOrEmpty(Title))
                data.Add(new DataElement(RelativeOids.ISO28560.Title, Title));

            if (!string.IsNullOrEmpty(ShelfLocation))
                data.Add(new DataElement(RelativeOids.ISO28560.ShelfLocation, ShelfLocation));

            data.Add(new DataElement(RelativeOids.ISO28560.SetInformation, FormatSetInformation(SetSize, SetIndex)));

            return data;

        }

        /// <summary>
        /// Pads both numbers with leading zeros to the same width, so the result has even length
        /// and splits cleanly in ParseSetInformation. Size 12, index 3: "12" and 3.ToString("00") =
        /// "03", giving "1203". Size 5, index 12: the index "12" is longer, so the size becomes
        /// "05", giving "0512".
        /// </summary>
        private static string FormatSetInformation(uint setSize, uint setIndex)
        {
            if (setSize == 0 && setIndex == 0)
                return null;

            var sizeString = setSize.ToString();
            // A format made of zeros pads the index to the size's digit count but never shortens a
            // longer index; the adjustment below handles that case.
            var indexString = setIndex.ToString(new string('0', sizeString.Length));

            // adjust the lengths
            var adjust = sizeString.Length - indexString.Length;
            if (adjust < 0)
            {
                sizeString = new string('0', -adjust) + sizeString;
            }
            else if (adjust > 0)
            {
                indexString = new string('0', adjust) + indexString;
            }

            return sizeString + indexString;
        }
    }
}
