/*
 * Outgoing comment carrying all inherited comment attributes plus a Token attribute.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
    [XmlRoot("Comment")]
    public class SendCommentItem : ResponseCommentItem
    {
        [XmlAttribute]
        public int Token;
    }

}
