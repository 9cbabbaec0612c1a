/*
 * Turns a stream or a string into a T through one XmlSerializer made when the loader is built.
 * Text is first encoded as UTF-8 into a memory stream.
 */
using System.Text;
using System.Xml.Serialization;
using System.IO;

namespace XmlDataLoading
{
    internal class XmlLoader<T>
    {
        private readonly XmlSerializer serializer;

        public T Deserialize(Stream stream){return (T)serializer.Deserialize(stream);}
        public T DeserializeText(string text){ MemoryStream memoryStream=new MemoryStream(Encoding.UTF8.GetBytes(text));using(memoryStream) {return Deserialize(memoryStream);}}

        public XmlLoader()
        {
serializer=new XmlSerializer(typeof(T));
        }

    }

}
