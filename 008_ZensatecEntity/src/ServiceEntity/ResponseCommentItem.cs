/*
 * Maps a Comment XML element whose scalar fields are attributes and whose body is the message
 * text.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
    [XmlRoot("Comment")]
    public class ResponseCommentItem
    {
        [XmlAttribute]
        public double Time;
        [XmlAttribute]
        public int Mode;
        [XmlAttribute]
        public int Color;
        [XmlAttribute]
        public long Timestamp;
        [XmlAttribute]
        public int Pool;
        [XmlAttribute]
        public string UId;
        [XmlAttribute]
        public long CId;
        /// <summary>
        /// Read from the element's inner text rather than from an attribute.
        /// </summary>
        [XmlText]
        public string Message;
    }
}
