/*
 * Reads and writes bool and int arrays on a Mirror NetworkWriter or NetworkReader as a packed
 * length followed by the elements, with a length of -1 standing for a null array. Each writer's
 * format must match the reader of the same element type, because the reader trusts the length to
 * decide how many elements to read.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace Mirror
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class GeneratedNetworkCode
    {
        // Read []bool array
        public static bool[] _ReadArrayBoolean_None(NetworkReader reader)
        {
            // Any negative length counts as the null marker, not only the -1 the writers emit.
            int length = reader.ReadPackedInt32(); if (length < 0) return null;
            // each element takes at least one byte
            if (length > reader.Length - reader.Position)
                throw new EndOfStreamException("ReadArrayBoolean out of range: " + length);
            bool[] value = new bool[length];
            for (int i = 0; i < length; i++) value[i] = reader.ReadBoolean();
            return value;
        }
        // Write []bool array
        public static void _WriteArrayBoolean_None(NetworkWriter writer, bool[] value)
        {
            // Writing -1 for null keeps it apart from an empty array, which is sent as length 0
            // with no elements after it.
            if (value == null) { writer.WritePackedInt32(-1); return; }
            int length = value.Length;
            writer.WritePackedInt32(length);
            for (int i = 0; i < value.Length; i++) writer.Write(value[i]);
        }
        public static void ic(NetworkWriter writer, bool[] value)
        {
            if (value == null) { writer.WritePackedInt32(-1); return; }
            int length = value.Length;
            writer.WritePackedInt32(length);
            for (int i = 0; i < value.Length; i++) writer.Write(value[i]);
        }
        // Read []int array
        public static int[] _ReadArrayInt32_None(NetworkReader reader)
        {
            int length = reader.ReadPackedInt32(); if (length < 0) return null;
            // each element takes at least one byte
            if (length > reader.Length - reader.Position)
                throw new EndOfStreamException("ReadArrayInt32 out of range: " + length);
            int[] value = new int[length];
            // Elements are read packed to match the packed writes in _WriteArrayInt32_None.
            // Reading them as fixed-width ints would throw the reader out of step with the data.
            for (int i = 0; i < length; i++) value[i] = reader.ReadPackedInt32();
            return value;
        }
        // Write []int array
        public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value)
        {
            if (value == null) { writer.WritePackedInt32(-1); return; }
            int length = value.Length;
            writer.WritePackedInt32(length);
            for (int i = 0; i < value.Length; i++) writer.WritePackedInt32(value[i]);
        }
    }
}
