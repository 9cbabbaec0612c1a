/*
 * Builds and parses one framed text message: a 12-byte header followed by a UTF-8 payload ending
 * in one zero byte. Serialize fills Payload and Size from a string and returns the whole frame.
 * DeserializeText reads a frame back into Type, Version, SubType, Payload and DecodedText.
 * BinaryWriter and BinaryReader store the multi-byte fields little-endian. Each call overwrites
 * the instance fields, so one object should not serve concurrent calls.
 */
namespace SocketPackets
{
    internal class SocketPackage : SuperSocket.ProtoBase.IPackageInfo
    {
        /// <summary>
        /// Set to 8 by the static constructor; Size is the payload length plus this value.
        /// </summary>
        public static int HeaderSize;

        /// <summary>
        /// Set to 12 by the static constructor; this is the byte count Serialize writes before the
        /// payload (4 + 4 + 2 + 1 + 1).
        /// </summary>
        public static int FixedLength;

        /// <summary>
        /// Payload length plus HeaderSize, which is 4 less than the length of the frame Serialize
        /// returns.
        /// </summary>
        public int Size;

        public short Type;

        public byte Version;

        public byte SubType;

        /// <summary>
        /// Holds a byte[] despite its object type, and the casts in Serialize and DeserializeText
        /// depend on that.
        /// </summary>
        public object Payload;

        public object DecodedText;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] Serialize(string text)
        {
            char terminator = '\0';
            // One extra byte is reserved for the zero terminator written after the copy; a new
            // byte[] starts zeroed.
            Payload = new byte[GetEncodedBytes(GetUtf8Encoding(), text).Length + 1];
            CopyArray(GetEncodedBytes(GetUtf8Encoding(), text), Payload, 0);
            ((byte[])Payload)[((byte[])Payload).Length - 1] = (byte)terminator;
            // Example: "ab" encodes to 2 bytes, so Payload is 3 bytes, Size is 11, and the
            // returned frame is 12 + 3 = 15 bytes.
            Size = ((byte[])Payload).Length + HeaderSize;
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
            // Size is written twice, filling both 4-byte header slots with the same value.
            WriteInt32(writer, Size);
            WriteInt32(writer, Size);
            WriteInt16(writer, Type);
            WriteByte(writer, Version);
            WriteByte(writer, SubType);
            WriteBytes(writer, Payload);
            return ToByteArray(stream);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string DeserializeText(byte[] data)
        {
            // The array must be at least 12 bytes long, because a shorter one fails while the
            // header is being read.
            System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(data));
            // Both length fields are read only to move the reader forward; the payload size comes
            // from data.Length instead.
            ReadInt322(reader);
            ReadInt322(reader);
            Type = ReadInt162(reader);
            Version = ReadByte2(reader);
            SubType = ReadByte2(reader);
            // data.Length - 8 - 4 equals data.Length - 12, the header size Serialize writes, so
            // the payload is every byte after the header.
            Payload = ReadBytes2(reader, data.Length - HeaderSize - 4);
            // new char[1] holds a single '\0', so every trailing zero is trimmed, including any
            // that belonged to the text itself.
            DecodedText = TrimEndChars(GetUtf8String(GetUtf8Encoding(), Payload), new char[1]);
            return (string)DecodedText;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SocketPackage()
        {
            // Every new instance starts with this Type value; Serialize writes whatever Type holds
            // when it is called.
            Type = 689;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static SocketPackage()
        {
            HeaderSize = 8;
            FixedLength = 12;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Text.Encoding GetUtf8Encoding()
        {
            return System.Text.Encoding.UTF8;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static byte[] GetEncodedBytes(System.Text.Encoding encoding, string text)
        {
            return encoding.GetBytes(text);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CopyArray(byte[] source, object destination, int index)
        {
            ((System.Array)source).CopyTo((System.Array)destination, index);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteInt32(System.IO.BinaryWriter writer, int value)
        {
            writer.Write(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteInt16(System.IO.BinaryWriter writer, short value)
        {
            writer.Write(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteByte(System.IO.BinaryWriter writer, byte value)
        {
            writer.Write(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteBytes(System.IO.BinaryWriter writer, object value)
        {
            writer.Write((byte[])value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static byte[] ToByteArray(System.IO.MemoryStream stream)
        {
            return stream.ToArray();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ReadInt322(System.IO.BinaryReader reader)
        {
            return reader.ReadInt32();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static short ReadInt162(System.IO.BinaryReader reader)
        {
            return reader.ReadInt16();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static byte ReadByte2(System.IO.BinaryReader reader)
        {
            return reader.ReadByte();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static byte[] ReadBytes2(System.IO.BinaryReader reader, int count)
        {
            return reader.ReadBytes(count);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetUtf8String(System.Text.Encoding encoding, object bytes)
        {
            return encoding.GetString((byte[])bytes);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string TrimEndChars(string text, char[] trimChars)
        {
            return text.TrimEnd(trimChars);
        }
    }
}
