/*
 * Extension helpers that put bytes into big-endian order and that read an exact number of bytes
 * from a stream.
 */
namespace StreamExtensions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    internal static class StreamExtensionMethods
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte[] ToBigEndianBytes(this object bytes)
        {
            // On big-endian hosts the same array instance is returned; on little-endian hosts a
            // new reversed array is built, so {0x01, 0x02} becomes {0x02, 0x01}.
            if (!System.BitConverter.IsLittleEndian) return (byte[])bytes;
            return System.Linq.Enumerable.ToArray<byte>(System.Linq.Enumerable.Reverse<byte>((System.Collections.Generic.IEnumerable<byte>)bytes));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReadExactly(this object stream, object buffer, int offset, int count)
        {
            // Rejects a request that would run past the end of buffer before any byte is read.
            if (offset + count > ((System.Array)buffer).Length)
                throw new System.ArgumentException();
            int totalRead = 0;
            while (totalRead < count)
            {
                // Stream.Read may return fewer bytes than asked, so the loop asks again for the
                // rest; with count 10, a read of 4 is followed by a request for 6 at offset + 4.
                int read = ReadChunk(stream, buffer, offset, count - totalRead);
                // A zero read means the stream ended before count bytes arrived, and this is
                // reported as ObjectDisposedException.
                if (read == 0)
                    throw new System.ObjectDisposedException(null);
                totalRead += read;
                offset += read;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ReadChunk(object stream, object buffer, int offset, int count)
        {
            return ((System.IO.Stream)stream).Read((byte[])buffer, offset, count);
        }
    }
}
