/*
 * Counts the set bits in a 32-bit unsigned value by adding four lookups into a 256-entry table,
 * which the static constructor fills once.
 */
namespace Restaurant {
    using System.Runtime.CompilerServices;

    internal static class BitCounter
    {
        private static int[] bitCounts;

        static BitCounter()
        {
            int num;
            bitCounts = new int[0x100];
            for (num = 0; num <= 0xff; num += 1)
            {
                bitCounts[num] = SparseBitcount((uint) num);
            }
        }

        private static int SparseBitcount(uint n)
        {
            int num = 0;
            while (n != 0)
            {
                num += 1;
                // Clearing the lowest set bit on each pass runs the loop once per set bit, e.g. 6
                // → 4 → 0 gives 2.
                n &= n - 1;
            }
            return num;
        }

        public static int BitCount(this uint n)
        {
            return ((bitCounts[n & 0xff] + bitCounts[(n >> 8) & 0xff]) + bitCounts[(n >> 0x10) & 0xff]) + bitCounts[(n >> 0x18) & 0xff];
        }
    }
}
