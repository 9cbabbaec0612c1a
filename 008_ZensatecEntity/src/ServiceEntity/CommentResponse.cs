/*
 * Maps a Comments XML document in the given namespace; each Comment child becomes one
 * ResponseCommentItem.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	[XmlRoot(ElementName = "Comments", Namespace = "http://schemas.datacontract.org/2004/07/CornService.Models")]
	public class CommentResponse
	{
		[XmlElement("Comment")]
		public ResponseCommentItem[] Comments { get; set; }
	}
}
