/*
 * Declares the managed binding for a COM dual interface through which code reads and changes a COM
 * object's barcode settings: flags, integer limits and a few strings, plus four methods, Read,
 * Write, Scan and Close. Every member is marked InternalCall, so none has a managed body, and the
 * runtime forwards each accessor and method to the COM vtable slot given by its position in the
 * declaration. Flags cross as VARIANT_BOOL, integers as 32-bit values and the three string
 * settings as BSTRs. The DispId numbers give the same members ids for late-bound callers that go
 * through IDispatch.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Alnotor.Mivanix.PassthroughDriver.Interfaces
{
    /// <summary>
    /// ComImport with this Guid makes the runtime treat the interface as an existing COM interface.
    /// Casting a COM object to it triggers a QueryInterface for this IID and throws
    /// InvalidCastException if the object does not support it. No InterfaceType attribute is
    /// present, so the default dual layout applies. TypeLibType only records type-library flags and
    /// does not change how calls are made.
    /// </summary>
    [ComImport]
    [Guid("1BD90F25-91BD-11D3-9DAB-0000E8DBEDCE")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IBarCodeSettings
    {
        /// <summary>
        /// Declaration order is binding. After the seven inherited slots (three from IUnknown, four
        /// from IDispatch), this getter is vtable slot 7 and its setter slot 8, ConvertEANToUPC's
        /// getter slot 9, and so on in pairs. Inserting, removing or reordering a member, or
        /// swapping a get/set pair, shifts every later slot and sends calls to the wrong COM
        /// method.
        /// </summary>
        [DispId(0x00000001)]
        bool EAN_UPC
        {
            // InternalCall means the accessor has no IL body and the runtime supplies the COM call
            // stub. PreserveSig is not set, so a failing HRESULT from the COM object reaches the
            // caller as an exception such as COMException rather than as a return code.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000001)]
            get;
            // The bool crosses as a VARIANT_BOOL, the default for COM interface parameters. True
            // is sent as -1, and any nonzero value that comes back reads as true.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000001)]
            set;
        }

        [DispId(0x00000002)]
        bool ConvertEANToUPC
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000002)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000002)]
            set;
        }

        /// <summary>
        /// Integer settings are plain 32-bit signed values passed by value. This interface puts no
        /// range on them, so any limit on what is accepted lies in the COM object.
        /// </summary>
        [DispId(0x00000003)]
        int UPC_E_Digits
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000003)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000003)]
            set;
        }

        [DispId(0x00000004)]
        int UPC_A_Digits
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000004)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000004)]
            set;
        }

        /// <summary>
        /// The same flag pattern repeats for each symbology group below. Each flag is read and
        /// written by its own call, so changing several flags takes one setter call per flag.
        /// </summary>
        [DispId(0x00000005)]
        bool CodaBar
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000005)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000005)]
            set;
        }

        [DispId(0x00000006)]
        bool CodaBarCDV
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000006)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000006)]
            set;
        }

        [DispId(0x00000007)]
        bool CodaBarSS
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000007)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000007)]
            set;
        }

        [DispId(0x00000008)]
        bool CodaBarSCD
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000008)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000008)]
            set;
        }

        [DispId(0x00000009)]
        bool Code39
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000009)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000009)]
            set;
        }

        [DispId(0x0000000A)]
        bool Code39CDV
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x0000000A)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x0000000A)]
            set;
        }

        [DispId(0x0000000B)]
        bool Code39SS
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x0000000B)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x0000000B)]
            set;
        }

        [DispId(0x0000000C)]
        bool Code39SCD
        {
            // The accessor DispIds switch to decimal here. 12 is the same value as 0x0C on the
            // property, so the property and both accessors still agree.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(12)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(12)]
            set;
        }

        /// <summary>
        /// 13, 14 and 15 here and in the next two properties equal 0x0D, 0x0E and 0x0F. ITF25SCD
        /// then takes 0x10, so the ids from 1 upward continue with no gap.
        /// </summary>
        [DispId(13)]
        bool Code39FullASCII
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(13)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(13)]
            set;
        }

        [DispId(14)]
        bool ITF25
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(14)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(14)]
            set;
        }

        [DispId(15)]
        bool ITF25CDV
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(15)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(15)]
            set;
        }

        [DispId(0x00000010)]
        bool ITF25SCD
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000010)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000010)]
            set;
        }

        /// <summary>
        /// ITF25Min and ITF25Max are written by separate calls, and this interface applies no check
        /// between them. A caller that moves both limits decides by its call order which value the
        /// COM object sees first.
        /// </summary>
        [DispId(0x00000011)]
        int ITF25Min
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000011)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000011)]
            set;
        }

        [DispId(0x00000012)]
        int ITF25Max
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000012)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000012)]
            set;
        }

        [DispId(0x00000013)]
        bool Code128
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000013)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000013)]
            set;
        }

        [DispId(0x00000014)]
        bool Code93
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000014)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000014)]
            set;
        }

        [DispId(0x00000015)]
        bool CPC25
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000015)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000015)]
            set;
        }

        [DispId(0x00000016)]
        bool CPC25CDV
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000016)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000016)]
            set;
        }

        [DispId(0x00000017)]
        bool CPC25SCD
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000017)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000017)]
            set;
        }

        /// <summary>
        /// CPC25Min and CPC25Max follow the same pattern as the ITF25 pair: two independent integer
        /// properties with consecutive ids 0x18 and 0x19.
        /// </summary>
        [DispId(0x00000018)]
        int CPC25Min
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000018)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000018)]
            set;
        }

        [DispId(0x00000019)]
        int CPC25Max
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000019)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000019)]
            set;
        }

        /// <summary>
        /// MarshalAs BStr on the getter's return and on the setter's parameter makes the marshaller
        /// convert between System.String and a BSTR in each direction.
        /// </summary>
        [DispId(0x0000001A)]
        string Prefix
        {
            // For the getter, the COM object allocates the BSTR it returns. The marshaller copies
            // it into a new managed string, frees the BSTR, and returns null for a null BSTR.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0x0000001A)]
            get;
            // For the setter, the marshaller builds a temporary BSTR from the managed string for
            // the duration of the call and frees it afterwards. A null string is passed as a null
            // BSTR.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(0x0000001A)]
            set;
        }

        [DispId(0x0000001B)]
        string Suffix
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0x0000001B)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(0x0000001B)]
            set;
        }

        [DispId(0x0000001C)]
        bool EANToISBN
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x0000001C)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x0000001C)]
            set;
        }

        [DispId(0x0000001D)]
        bool IATA
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x0000001D)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x0000001D)]
            set;
        }

        [DispId(0x0000001E)]
        int EAN13Digits
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x0000001E)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x0000001E)]
            set;
        }

        [DispId(0x0000001F)]
        int EAN8Digits
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x0000001F)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x0000001F)]
            set;
        }

        /// <summary>
        /// CodabarSTSP closes the first id run at 0x20. Ids 0x21 to 0x24 belong to the four methods
        /// at the end, and the next property, EAN8, jumps to 0xC9. The gap does not affect vtable
        /// slots, which follow declaration order only.
        /// </summary>
        [DispId(0x00000020)]
        int CodabarSTSP
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000020)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x00000020)]
            set;
        }

        /// <summary>
        /// From here the ids run from 0xC9 to 0xEA with no gap, and on every member the
        /// property-level and accessor-level DispIds match.
        /// </summary>
        [DispId(0x000000C9)]
        bool EAN8
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000C9)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000C9)]
            set;
        }

        [DispId(0x000000CA)]
        bool EAN13
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000CA)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000CA)]
            set;
        }

        [DispId(0x000000CB)]
        bool EAN_AD2
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000CB)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000CB)]
            set;
        }

        [DispId(0x000000CC)]
        bool EAN_AD5
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000CC)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000CC)]
            set;
        }

        [DispId(0x000000CD)]
        bool UPCA
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000CD)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000CD)]
            set;
        }

        [DispId(0x000000CE)]
        bool UPCE
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000CE)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000CE)]
            set;
        }

        [DispId(0x000000CF)]
        bool UPC_AD2
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000CF)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000CF)]
            set;
        }

        [DispId(0x000000D0)]
        bool UPC_AD5
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D0)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D0)]
            set;
        }

        [DispId(0x000000D1)]
        bool UPCALD
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D1)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D1)]
            set;
        }

        /// <summary>
        /// 210 is 0xD2, which fills the place between UPCALD at 0xD1 and Code39_ITPRC at 0xD3.
        /// </summary>
        [DispId(210)]
        bool Code39_ITPRA
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(210)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(210)]
            set;
        }

        [DispId(0x000000D3)]
        bool Code39_ITPRC
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D3)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D3)]
            set;
        }

        [DispId(0x000000D4)]
        bool Code39_Concat
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D4)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D4)]
            set;
        }

        /// <summary>
        /// Code39Min/Max, CodabarMin/Max, Code93Min/Max and Code128Min/Max are independent integer
        /// pairs like ITF25Min/Max, each with consecutive ids and no check between the two values
        /// here.
        /// </summary>
        [DispId(0x000000D5)]
        int Code39Min
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D5)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D5)]
            set;
        }

        [DispId(0x000000D6)]
        int Code39Max
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D6)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D6)]
            set;
        }

        [DispId(0x000000D7)]
        int CodabarMin
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D7)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D7)]
            set;
        }

        [DispId(0x000000D8)]
        int CodabarMax
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D8)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D8)]
            set;
        }

        [DispId(0x000000D9)]
        bool Code93SCD
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D9)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000D9)]
            set;
        }

        [DispId(0x000000DA)]
        bool Code93CDV
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000DA)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000DA)]
            set;
        }

        [DispId(0x000000DB)]
        bool Code93SS
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000DB)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000DB)]
            set;
        }

        [DispId(0x000000DC)]
        bool Code93Full
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000DC)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000DC)]
            set;
        }

        [DispId(0x000000DD)]
        int Code93Min
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000DD)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000DD)]
            set;
        }

        [DispId(0x000000DE)]
        int Code93Max
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000DE)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000DE)]
            set;
        }

        /// <summary>
        /// The Code128 flags here take ids 0xDF to 0xE1, separate from the Code128 flag at 0x13 in
        /// the first run. Each is a distinct property with its own two vtable slots.
        /// </summary>
        [DispId(0x000000DF)]
        bool Code128SCD
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000DF)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000DF)]
            set;
        }

        [DispId(0x000000E0)]
        bool Code128CDV
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E0)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E0)]
            set;
        }

        [DispId(0x000000E1)]
        bool Code128FNC2
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E1)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E1)]
            set;
        }

        [DispId(0x000000E2)]
        int Code128Min
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E2)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E2)]
            set;
        }

        [DispId(0x000000E3)]
        int Code128Max
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E3)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E3)]
            set;
        }

        /// <summary>
        /// The Weight group holds start/length integer pairs and one string, WeightPrefix. This
        /// interface only passes the numbers through and applies no relation between a start and
        /// its length.
        /// </summary>
        [DispId(0x000000E4)]
        int WeightPrefixStart
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E4)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E4)]
            set;
        }

        [DispId(0x000000E5)]
        int WeightPrefixLength
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E5)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E5)]
            set;
        }

        /// <summary>
        /// 230 is 0xE6, between WeightPrefixLength at 0xE5 and WeightCodeStart at 0xE7. Like Prefix
        /// and Suffix, the value crosses as a BSTR in both directions.
        /// </summary>
        [DispId(230)]
        string WeightPrefix
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(230)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(230)]
            set;
        }

        [DispId(0x000000E7)]
        int WeightCodeStart
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E7)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E7)]
            set;
        }

        [DispId(0x000000E8)]
        int WeightCodeLength
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E8)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E8)]
            set;
        }

        [DispId(0x000000E9)]
        int WeightWeightStart
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E9)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000E9)]
            set;
        }

        [DispId(0x000000EA)]
        int WeightWeightLength
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000EA)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x000000EA)]
            set;
        }

        /// <summary>
        /// The methods come after all 66 properties (32 in the first id run, 34 in the second),
        /// whose 132 accessors fill slots 7 to 138. That puts Read at slot 139 even though its
        /// DispId, 0x21, sits numerically between the two property runs. Read takes and returns
        /// nothing, and a failing HRESULT from it becomes an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x00000021)]
        void Read();
        /// <summary>
        /// Write takes no arguments and returns nothing. Its attributes appear in a different order
        /// from Read's, but attribute order has no effect, and its slot is 140.
        /// </summary>
        [DispId(0x00000022)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Write();
        /// <summary>
        /// Scan is slot 141. Its result comes back as a BSTR allocated by the COM object, which the
        /// marshaller turns into a managed string before freeing the BSTR. A null BSTR comes back
        /// as null, so callers have to handle a null result as well as an empty one.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x00000023)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Scan();
        /// <summary>
        /// Close is the last slot, 142 counting from zero. Calling it does not release the runtime
        /// callable wrapper's reference to the COM object; that happens through
        /// Marshal.ReleaseComObject or when the wrapper is collected.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x00000024)]
        void Close();
    }
}
