// Stand-in for torneTec.EIF.Tools.Dataaspect.BitHandler: reads, writes and compares bit fields of byte lists.
using System.Collections.Generic;
using System.Linq;

namespace torneTec.EIF.Tools.Dataaspect
{
    public static class BitHandler
    {
        /// <summary>Byte order of a value in a byte list: big (first byte most significant) or little (first byte least significant).</summary>
        public enum Flags
        {
            none = 0,
            endian_little = 1,
            endian_big = 2,
            convert_from_end_big_2_end_little = 4,
            convert_from_end_little_2_end_big = 8,
        }

        public enum CompareResult
        {
            Equal,
            NotEqual,
        }

        private static bool BigEndian(Flags flags) => (flags & (Flags.endian_big | Flags.convert_from_end_big_2_end_little)) != 0;

        /// <summary>The unsigned number held in the given bits of the buffer from the given byte and bit offset.</summary>
        public static ulong ConvertValueU(IEnumerable<byte> buffer, uint byteOffset, uint bitOffset, uint bits, Flags flags)
        {
            var bytes = GetBits(buffer.ToList(), byteOffset, bitOffset, bits).ToList();
            if (!BigEndian(flags))
            {
                bytes.Reverse();
            }
            ulong value = 0;
            foreach (byte b in bytes)
            {
                value = (value << 8) | b;
            }
            return bits >= 64 ? value : value & ((1UL << (int)bits) - 1);
        }

        /// <summary>The number as a byte list of the given bits (rounded up to bytes), in the byte order the flags give.</summary>
        public static IEnumerable<byte> ConvertValueU(ulong value, uint byteOffset, uint bitOffset, uint bits, Flags flags)
        {
            int count = (int)((bits + bitOffset + 7) / 8) + (int)byteOffset;
            var bytes = new List<byte>();
            for (int i = 0; i < count; i++)
            {
                bytes.Add((byte)(i < 8 ? value >> (8 * i) : 0));
            }
            if (BigEndian(flags))
            {
                bytes.Reverse();
            }
            return bytes;
        }

        /// <summary>Compares the first bits of a (from byte offsetA) and b (from byte offsetB) under the mask, most significant bit first.</summary>
        public static CompareResult CompareBitsBeU(IList<byte> a, IList<byte> b, IList<byte> mask, byte bits, uint offsetA, uint offsetB)
        {
            for (int bit = 0; bit < bits; bit++)
            {
                int index = bit / 8;
                int shift = 7 - bit % 8;
                if (offsetA + index >= a.Count || offsetB + index >= b.Count)
                {
                    return CompareResult.NotEqual;
                }
                int maskBit = index < mask.Count ? (mask[index] >> shift) & 1 : 1;
                if (maskBit != 0 && ((a[(int)offsetA + index] >> shift) & 1) != ((b[(int)offsetB + index] >> shift) & 1))
                {
                    return CompareResult.NotEqual;
                }
            }
            return CompareResult.Equal;
        }

        /// <summary>The given bits from the byte and bit offset, as bytes (the last one filled from its most significant bit).</summary>
        public static IEnumerable<byte> GetBits(IList<byte> buffer, uint byteOffset, uint bitOffset, uint bits)
        {
            var result = new List<byte>();
            for (uint bit = 0; bit < bits; bit++)
            {
                uint source = byteOffset * 8 + bitOffset + bit;
                if (source / 8 >= buffer.Count)
                {
                    break;
                }
                if (bit % 8 == 0)
                {
                    result.Add(0);
                }
                if (((buffer[(int)(source / 8)] >> (int)(7 - source % 8)) & 1) != 0)
                {
                    result[result.Count - 1] |= (byte)(0x80 >> (int)(bit % 8));
                }
            }
            return result;
        }
    }
}
