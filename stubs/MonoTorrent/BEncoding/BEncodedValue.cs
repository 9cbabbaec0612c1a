// Stands in for MonoTorrent.BEncoding.BEncodedValue: the bencode value types and the decoder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MonoTorrent.BEncoding
{
    public abstract class BEncodedValue
    {
        public static T Decode<T>(Stream stream) where T : BEncodedValue
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return (T)new BEncodedReader(memory.ToArray()).ReadToEnd();
            }
        }

        public byte[] Encode()
        {
            using (var memory = new MemoryStream())
            {
                Encode(memory);
                return memory.ToArray();
            }
        }

        internal abstract void Encode(Stream stream);

        internal static void Write(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    public class BEncodedString : BEncodedValue, IComparable<BEncodedString>
    {
        public BEncodedString(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; }

        public string Text => Encoding.UTF8.GetString(Bytes);

        public static implicit operator BEncodedString(string text) => new BEncodedString(Encoding.UTF8.GetBytes(text));

        internal override void Encode(Stream stream)
        {
            Write(stream, Bytes.Length + ":");
            stream.Write(Bytes, 0, Bytes.Length);
        }

        // Keys sort by their raw bytes, as bencode requires.
        public int CompareTo(BEncodedString other)
        {
            for (var i = 0; i < Math.Min(Bytes.Length, other.Bytes.Length); i++)
            {
                if (Bytes[i] != other.Bytes[i])
                {
                    return Bytes[i].CompareTo(other.Bytes[i]);
                }
            }

            return Bytes.Length.CompareTo(other.Bytes.Length);
        }

        public override string ToString() => Text;
    }

    public class BEncodedNumber : BEncodedValue
    {
        public BEncodedNumber(long number)
        {
            Number = number;
        }

        public long Number { get; }

        internal override void Encode(Stream stream) => Write(stream, "i" + Number + "e");
    }

    public class BEncodedList : BEncodedValue
    {
        public List<BEncodedValue> Items { get; } = new List<BEncodedValue>();

        internal override void Encode(Stream stream)
        {
            Write(stream, "l");
            Items.ForEach(item => item.Encode(stream));
            Write(stream, "e");
        }
    }

    public class BEncodedDictionary : BEncodedValue
    {
        private readonly SortedDictionary<BEncodedString, BEncodedValue> m_values =
            new SortedDictionary<BEncodedString, BEncodedValue>();

        public BEncodedValue this[BEncodedString key]
        {
            get => m_values[key];
            set => m_values[key] = value;
        }

        public void Add(BEncodedString key, BEncodedValue value) => m_values.Add(key, value);

        public bool ContainsKey(BEncodedString key) => m_values.ContainsKey(key);

        internal BEncodedValue GetValueOrDefault(string key) =>
            m_values.TryGetValue(key, out var value) ? value : null;

        internal override void Encode(Stream stream)
        {
            Write(stream, "d");
            foreach (var pair in m_values)
            {
                pair.Key.Encode(stream);
                pair.Value.Encode(stream);
            }

            Write(stream, "e");
        }
    }

    /// <summary>
    /// Reads one bencoded value; remembers the raw bytes of the top-level "info" value, whose SHA-1
    /// is the info hash.
    /// </summary>
    internal class BEncodedReader
    {
        private readonly byte[] m_data;
        private int m_position;
        private int m_depth;

        public BEncodedReader(byte[] data)
        {
            m_data = data;
        }

        public byte[] InfoBytes { get; private set; }

        /// <summary>
        /// Malformed data raises FormatException in this stub, whereas MonoTorrent throws its own
        /// BEncodingException.
        /// </summary>
        public BEncodedValue ReadToEnd()
        {
            var value = Read();
            if (m_position != m_data.Length)
            {
                throw new FormatException("Data after the bencoded value");
            }

            return value;
        }

        private BEncodedValue Read()
        {
            switch ((char)Peek())
            {
                case 'i':
                    m_position++;
                    return new BEncodedNumber(ReadNumberUntil('e'));
                case 'l':
                    m_position++;
                    var list = new BEncodedList();
                    while (Peek() != 'e')
                    {
                        list.Items.Add(Read());
                    }

                    m_position++;
                    return list;
                case 'd':
                    m_position++;
                    m_depth++;
                    var dictionary = new BEncodedDictionary();
                    while (Peek() != 'e')
                    {
                        var key = ReadString();
                        var start = m_position;
                        dictionary.Add(key, Read());
                        if (m_depth == 1 && key.Text == "info")
                        {
                            InfoBytes = new byte[m_position - start];
                            Array.Copy(m_data, start, InfoBytes, 0, InfoBytes.Length);
                        }
                    }

                    m_depth--;
                    m_position++;
                    return dictionary;
                default:
                    return ReadString();
            }
        }

        private BEncodedString ReadString()
        {
            var length = ReadNumberUntil(':');
            if (length < 0 || length > m_data.Length - m_position)
            {
                throw new FormatException("Bad bencoded string length");
            }

            var bytes = new byte[length];
            Array.Copy(m_data, m_position, bytes, 0, length);
            m_position += (int)length;
            return new BEncodedString(bytes);
        }

        private long ReadNumberUntil(char end)
        {
            var start = m_position;
            while (Peek() != end)
            {
                m_position++;
            }

            var text = Encoding.ASCII.GetString(m_data, start, m_position - start);
            m_position++;
            if (!long.TryParse(text, out var number))
            {
                throw new FormatException("Bad bencoded number: " + text);
            }

            return number;
        }

        private byte Peek()
        {
            if (m_position >= m_data.Length)
            {
                throw new FormatException("Bencoded data ends early");
            }

            return m_data[m_position];
        }
    }
}
