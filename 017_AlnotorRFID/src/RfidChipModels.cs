/*
 * Keeps a process-wide registry of chip models keyed by MDID and TMN, along with named static
 * instances of known chips. Each RfidChipModel constructor calls OptionalAdd, so when this class's
 * static fields are first initialized, creating them fills the lookup as a side effect. Callers
 * can find a model by MDID and TMN through the dictionary key, or by display name through a linear
 * scan.
 */
using System.Collections.Generic;

namespace Alnotor.RFID
{
    public static class RfidChipModels
    {
        /// <summary>
        /// This field must stay declared before the model fields. Static initializers run in
        /// textual order, and each model constructor adds to this dictionary.
        /// </summary>
        static Dictionary<uint, RfidChipModel> lookup = new Dictionary<uint, RfidChipModel>();

        // stub for very old legacy EPCs
        static RfidChipModel default96bit = new RfidChipModel("Default 96 bit EPC/UII", reservedBankSize: 32, epcuiiBankSize: 128, tidBankSize: 64, userBankSize: 0);
        /// <summary>
        /// This model has the same key as the 96-bit default (Unknown manufacturer, TMN 0), so
        /// OptionalAdd keeps the earlier one and this instance is reachable only through
        /// Default224bit.
        /// </summary>
        static RfidChipModel default224bit = new RfidChipModel("Default 224 bit EPC/UII", reservedBankSize: 32, epcuiiBankSize: 256, tidBankSize: 64, userBankSize: 0);

        public static RfidChipModel Get(string displayName)
        {
            // The string comparison is ordinal and case-sensitive, and the first matching entry
            // found during enumeration is returned.
            foreach (var kv in lookup)
            {
                if (kv.Value.DisplayName == displayName)
                    return kv.Value;
            }

            // если ничего не нашлись
            return null;
        }

        public static RfidChipModel Get(uint mdid, uint tmn)
        {
            RfidChipModel chip;

            // Returns null when no model is registered under the combined key.
            if (lookup.TryGetValue(MakeKey(mdid, tmn), out chip))
                return chip;
            else
                return null;
        }

        internal static void OptionalAdd(RfidChipModel chip)
        {
            uint hash = MakeKey(chip.MDID, chip.TMN);

            // The lock covers only this check-and-add.
            lock (typeof(RfidChipModel))
            {
                // The first registration for a key wins; later models with the same key are
                // dropped without an error.
                if (!lookup.ContainsKey(hash))
                    lookup.Add(hash, chip);
            }
        }

        private static uint MakeKey(uint mdid, uint tmn)
        {
            // MDID is shifted left by 16 and only the low 16 bits of TMN are kept, so TMNs that
            // differ only above bit 16 collide. For example, MDID 1 and TMN 147 give 0x10093.
            return (mdid << 16) | (tmn & 0xFFFF);
        }

        public static RfidChipModel Default96bit { get { return default96bit; } }
        public static RfidChipModel Default224bit { get { return default224bit; } }

        static RfidChipModel monza3 = new RfidChipModel(RfidChipManufacturers.Impinj, 147, true, "Monza 3", 32, 128, 32, 0);
        /// <summary>
        /// Derived-class instances are registered too, because every base constructor ends in the
        /// internal one; if two of these fields share MDID and TMN, only the first is kept.
        /// </summary>
        static RfidChipModel monza4d = new Monza4Chip(256, "Monza 4D", 64, 128, 96, 32);
        static RfidChipModel monza4e = new Monza4Chip(268, "Monza 4E", 64, 496, 96, 128);
        static RfidChipModel monza4qt = new Monza4Chip(261, "Monza 4QT", 64, 160, 96, 512);
        static RfidChipModel monza5 = new Monza5Chip("Monza 5", 64, 160, 96, 0);
        static RfidChipModel monza6 = new Monza6Chip("Monza 6", 240, 128, 96, 0);
        static RfidChipModel monza6R_P = new Monza6ChipCommon(368, "Monza 6R_P", 64, 128, 96, 32);

        static RfidChipModel higgs3 = new HiggsChip(1042, "Higgs 3");
        static RfidChipModel higgs4 = new HiggsChip(1044, "Higgs 4");

        static RfidChipModel higgsEC = new HiggsEC_Chip();

        static RfidChipModel g2il = new NxpChip(2054, true, "NXP G2IL", 64, 128, 64, 0);
        static RfidChipModel g2ilplus = new NxpChip(2055, true, "NXP G2IL Plus", 64, 128, 64, 0);

        static RfidChipModel g2xm = new NxpChip(3, false, "NXP G2XM", 64, 272, 64, 512);
        static RfidChipModel g2xl = new NxpChip(4, false, "NXP G2XL", 64, 272, 64, 512);

        static RfidChipModel g2im = new NxpChip(2058, false, "NXP G2IM", 64, 256, 96, 512);
        static RfidChipModel g2implus = new NxpChip(2059, false, "NXP G2IM Plus", 64, 512, 96, 640);

        static RfidChipModel ucode9 = new NxpChip(2453, true, "NXP UCODE9", 32, 128, 96, 0);
        static RfidChipModel ucode8 = new NxpChip(2196, true, "NXP UCODE8", 64, 128, 96, 0);

        /// <summary>
        /// These properties return the shared instances created above, never new ones.
        /// </summary>
        public static RfidChipModel Monza3 { get { return monza3; } }

        public static RfidChipModel Monza4D { get { return monza4d; } }
        public static RfidChipModel Monza4E { get { return monza4e; } }
        public static RfidChipModel Monza4QT { get { return monza4qt; } }

        public static RfidChipModel Monza5 { get { return monza5; } }

        public static RfidChipModel Monza6 { get { return monza6; } }

        public static RfidChipModel Monza6R_P { get { return monza6R_P; } }

        public static RfidChipModel Higgs3 { get { return higgs3; } }
        public static RfidChipModel Higgs4 { get { return higgs4; } }

        public static RfidChipModel HiggsEC { get { return higgsEC; } }

        public static RfidChipModel G2IL { get { return g2il; } }
        public static RfidChipModel G2IL_Plus { get { return g2ilplus; } }

        public static RfidChipModel G2XM { get { return g2xm; } }
        public static RfidChipModel G2XL { get { return g2xl; } }

        public static RfidChipModel G2IM { get { return g2im; } }
        public static RfidChipModel G2IM_Plus { get { return g2implus; } }
        
        public static RfidChipModel UCODE9 { get { return ucode9; } }
        public static RfidChipModel UCODE8 { get { return ucode8; } }
    }
}
