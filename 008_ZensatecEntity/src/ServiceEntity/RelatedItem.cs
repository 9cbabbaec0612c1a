using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	public class RelatedItem
	{
		[XmlAttribute]
		public string Provider { get; set; }

		[XmlAttribute]
		public string Url { get; set; }

		[XmlAttribute]
		public float Shift { get; set; }
	}
}
