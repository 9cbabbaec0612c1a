using System.Xml.Serialization;

namespace PeldeRen.Client.Model.Utility
{
    /// <summary>
    /// One "d" element of a comment document: the comment text, with its time, mode, colour and
    /// timestamp joined in the "p" attribute.
    /// </summary>
    public class DanmakuEntry
    {
        [XmlAttribute(AttributeName = "p")]
        public string P { get; set; }

        [XmlText]
        public string Text { get; set; }
    }
}
