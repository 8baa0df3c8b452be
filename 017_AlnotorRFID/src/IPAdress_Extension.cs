/*
 * Classifies IPv4 addresses and subnet masks, and enumerates the host addresses of a subnet, by
 * turning the four address bytes into a 32-bit integer. The static constructor precomputes the
 * private-range bounds (10/8, 172.16/12, 192.168/16) and two mask bounds once. The extension
 * methods then need only integer comparisons and bitwise masking.
 */
using System;
using System.Net;
using System.Collections.Generic;
namespace Alnotor.RFID
{
    static class IPAdress_Extension
    {
        static int loc192_lower;
        static int loc192_upper;
        static int loc172_lower;
        static int loc172_upper;
        static int loc10_lower;
        static int loc10_upper;
        static int subn_upper;
        static int subn_lower;

        static IPAdress_Extension()
        {
            byte[] b = new byte[4] { 192, 168, 0, 0 };
            // On a little-endian host, reversing before BitConverter makes the integer equal to
            // the address read most significant byte first. Every conversion in this class does
            // the same, so all values stay comparable.
            Array.Reverse(b);
            loc192_lower = BitConverter.ToInt32(b, 0);

            b = new byte[4] { 192, 168, 255, 255 };
            Array.Reverse(b);
            loc192_upper = BitConverter.ToInt32(b, 0);

            b = new byte[4] { 172, 16, 0, 0 };
            Array.Reverse(b);
            loc172_lower = BitConverter.ToInt32(b, 0);

            b = new byte[4] { 172, 31, 255, 255 };
            Array.Reverse(b);
            loc172_upper = BitConverter.ToInt32(b, 0);

            b = new byte[4] { 10, 0, 0, 0 };
            Array.Reverse(b);
            loc10_lower = BitConverter.ToInt32(b, 0);

            b = new byte[4] { 10, 255, 255, 255 };
            Array.Reverse(b);
            loc10_upper = BitConverter.ToInt32(b, 0);

            b = new byte[4] { 255, 255, 240, 0 };
            Array.Reverse(b);
            subn_upper = BitConverter.ToInt32(b, 0);

            b = new byte[4] { 255, 255, 0, 0 };
            Array.Reverse(b);
            subn_lower = BitConverter.ToInt32(b, 0);
        }

        public static bool IsAdressLocal(this IPAddress ip)
        {
            var b = ip.GetAddressBytes();
            Array.Reverse(b);
            int val = BitConverter.ToInt32(b, 0);

            // Signed comparison works because each range stays on one side of the sign bit: 10.x
            // values are positive, while 172.16.x and 192.168.x values are negative.
            if (val > loc10_lower && val <= loc10_upper)
            {
                return true;
            }
            if (val > loc172_lower && val <= loc172_upper)
            {
                return true;
            }
            if (val > loc192_lower && val <= loc192_upper)
            {
                return true;
            }
            return false;
        }

        public static bool IsSubnetLocal(this IPAddress subnetMask)
        {
            var b = subnetMask.GetAddressBytes();
            Array.Reverse(b);
            uint val = BitConverter.ToUInt32(b, 0);

            return val >= unchecked((uint)subn_lower) && val < unchecked((uint)subn_upper);
        }

        /// <summary>
        /// Lazy iterator, so nothing is computed until enumeration starts.
        /// </summary>
        public static IEnumerable<IPAddress> EnumerateSubnet(this IPAddress a, IPAddress subnetMask)
        {
            var bytes = a.GetAddressBytes();
            Array.Reverse(bytes);
            var val = BitConverter.ToUInt32(bytes, 0);

            var maskBytes = subnetMask.GetAddressBytes();
            Array.Reverse(maskBytes);
            var mask = BitConverter.ToUInt32(maskBytes, 0);
            // index starts at the network address and is incremented before each yield, so the
            // network address itself is never returned.
            var index = val & mask;
            var invsubnet = UInt32.MaxValue ^ mask;

            while ((++index & invsubnet) < invsubnet)
            {
                // The bytes are reversed back so the IPAddress constructor receives them in
                // network order.
                var bs = BitConverter.GetBytes(index);
                Array.Reverse(bs);
                yield return new IPAddress(bs);
            }
        }
    }

}
