/*
 * Describes one data element identifier within a root OID, optionally with custom bit decode and
 * encode handlers and a lock flag. Every constructed instance registers itself in a static table
 * keyed first by root OID and then by number, and GetOid reads that table. The static constructor
 * touches the ISO and ANSI descriptor classes so that their fields are created, and therefore
 * registered.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Alnotor.RFID.ISO;
using System.Runtime.CompilerServices;

namespace Alnotor.RFID.ISO
{
    /// <summary>
    /// Identifier of data element
    /// </summary>
    public class RelativeOid
    {
        /// <summary>
        /// Maps root OID to element number to descriptor; a second descriptor with the same root
        /// and number replaces the first.
        /// </summary>
        static readonly Dictionary<RootOid, Dictionary<int, RelativeOid>> AllOids = new Dictionary<RootOid, Dictionary<int, RelativeOid>>();
        MemoryBank.BinaryCoding.CustomDecodeHandler decodeHandler;
        MemoryBank.BinaryCoding.CustomEncodeHandler encodeHandler;

        /// <summary>
        /// Reading one property of each descriptor class runs that class's static field
        /// initializers, which construct and register its descriptors, so GetOid can find them even
        /// if nothing else has touched those classes yet.
        /// </summary>
        static RelativeOid()
        {
            // making null references go away
            var isoRelatives = RelativeOids.ISO28560.PrimaryItemIdentifier;
            var ansiRelatives = Alnotor.RFID.ANSI.RelativeOids.AnsiMH1082.FixedAsset;
        }

        public RelativeOid(RootOid rootOid, int oid, string name, string displayName)
            : this(rootOid, oid, name, displayName, null, null, false)
        {
        }

        internal RelativeOid(RootOid rootOid, int oid, string name, string displayName, MemoryBank.BinaryCoding.CustomDecodeHandler decodeHandler, MemoryBank.BinaryCoding.CustomEncodeHandler encodeHandler, bool shouldBeLocked)
        {
            RootOid = rootOid;
            Oid = oid;
            Name = name;
            DisplayName = displayName;
            this.decodeHandler = decodeHandler;
            this.encodeHandler = encodeHandler;
            Lock = shouldBeLocked;

            // Registration happens inside the constructor, so creating an instance is enough to
            // make it findable.
            lock (typeof(RelativeOid))
            {
                Dictionary<int, RelativeOid> oids;
                if (!AllOids.TryGetValue(rootOid, out oids))
                {
                    oids = new Dictionary<int, RelativeOid>();
                    AllOids[rootOid] = oids;
                }
                oids[oid] = this;
            }
        }

        /// <summary>
        /// Returns null for an unregistered root OID or element number instead of throwing.
        /// </summary>
        public static RelativeOid GetOid(RootOid standard, int oidValue)
        {
            Dictionary<int, RelativeOid> oidsInStandard;
            if (!AllOids.TryGetValue(standard, out oidsInStandard))
                return null;

            RelativeOid oid;
            if (oidsInStandard.TryGetValue(oidValue, out oid))
                return oid;
            else
                return null;
        }

        public RootOid RootOid { get; private set; }
        public int Oid { get; private set; }
        public string Name { get; private set; }
        public string DisplayName { get; private set; }
        public bool Lock { get; private set; }

        internal MemoryBank.BinaryCoding.CustomDecodeHandler DecodeHandler { get { return decodeHandler; } }
        internal MemoryBank.BinaryCoding.CustomEncodeHandler EncodeHandler { get { return encodeHandler; } }

        /// <summary>
        /// For the ISO 28560 title element the text ends with ", Title (17)]".
        /// </summary>
        public override string ToString()
        {
            return "[" + RootOid + ", " + DisplayName + " (" + Oid + ")]";
        }
    }
}
