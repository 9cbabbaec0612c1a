/*
 * Result of sending a comment, read as plain child elements within a fixed data contract XML
 * namespace.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
    [XmlRoot(ElementName = "SendComment", Namespace = "http://schemas.datacontract.org/2004/07/CornService.Models")]
    public class SendCommentResponse
    {
        public bool Success { set; get; }
        public long CommentId { set; get; }
        public string Error { set; get; }
    }
}
