/*
 * Explicit-layout unions overlay a float or a double on an unsigned integer of the same width at
 * offset zero, so a value's bit pattern can be read or written without conversion or unsafe code.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Utf8Json.Internal.DoubleConversion
{
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    internal struct UnionDoubleULong
    {
        [FieldOffset(0)]
        public double d;

        [FieldOffset(0)]
        public ulong u64;
    }

    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    internal struct UnionFloatUInt
    {
        [FieldOffset(0)]
        public float f;

        [FieldOffset(0)]
        public uint u32;
    }
}
