/*
 * Defines task requests read from namespaced XML. IsValid is excluded from serialization, so only
 * code sets it. EpTaskRequest adds AID and AppId elements.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	public abstract class DistributionTaskRequest
	{
		[XmlIgnore]
		public bool IsValid { get; set; }
	}

	[XmlRoot(ElementName = "EpTaskItem", Namespace = "http://schemas.datacontract.org/2004/07/CornService.Models")]
	public class EpTaskRequest : DistributionTaskRequest
	{
		[XmlElement("AID")]
		public int AID { get; set; }

		[XmlElement("AppId")]
		public string AppId { get; set; }
	}
}
