/*
 * Maps a namespaced Relateds XML document; each Related child element becomes one RelatedItem.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	[XmlRoot(ElementName = "Relateds", Namespace = "http://schemas.datacontract.org/2004/07/CornService.Models")]
	public class RelatedResponse
	{
		[XmlElement("Related")]
		public RelatedItem[] Relateds { get; set; }
	}
}
