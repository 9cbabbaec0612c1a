/*
 * Maps a ProviderList XML document into provider entries, each read from Name, Version and Url
 * attributes into public fields.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	[XmlRoot("ProviderList")]
	public class CheckProviderUpdateResult
	{
		[XmlElement("Provider")]
		public ProviderUpdateDetails[] ProviderList;
	}

	public class ProviderUpdateDetails
	{
		[XmlAttribute("Name")]
		public string Name;

		[XmlAttribute("Version")]
		public int Version;

		[XmlAttribute("Url")]
		public string Url;
	}
}
