/*
 * Converts values of type T to and from XML with one XmlSerializer built for T. The stream methods
 * call the serializer directly, and the string methods route through them over an in-memory UTF-8
 * buffer.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace App.Serialization
{
    internal class XmlConverter<T>
    {
        private XmlSerializer serializer;

        public XmlConverter()
        {
            serializer = new XmlSerializer(typeof(T));
        }

        public void Serialize(T value, Stream stream)
        {
            this.serializer.Serialize(stream, value);
        }

        public string SerializeToString(T value)
        {
            MemoryStream memo = new MemoryStream();
            using (memo)
            {
                // The serializer writes the whole document into the buffer, and ToArray then
                // copies its full contents into the byte array that is decoded as UTF-8.
                Serialize(value, memo);
                memo.Position = 0;
                return Encoding.UTF8.GetString(memo.ToArray());
            }
        }

        public T Deserialize(Stream stream)
        {
            return (T)this.serializer.Deserialize(stream);
        }

        public T DeserializeFromString(string xml)
        {
            // The string is encoded back to UTF-8 bytes so the serializer can read it as a stream,
            // and the using block releases the buffer once the value is read.
            MemoryStream memo = new MemoryStream(Encoding.UTF8.GetBytes(xml));
            using (memo)
            {
                return Deserialize(memo);
            }
        }
    }
}
