/*
 * Maps an Update XML document: the Version attribute goes to NewVersion, and each File element
 * lists a path, a size, an MD5, a Url and a GzUrl.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	[XmlRoot("Update")]
	public class ProductUpdateResult
	{
		[XmlAttribute("Version")]
		public string NewVersion { get; set; }

		[XmlElement("File")]
		public UpdateFileInfo[] Files { get; set; }
	}

	public class UpdateFileInfo
	{
		[XmlAttribute("Path")]
		public string Path { get; set; }

		[XmlAttribute("Size")]
		public long Size { get; set; }

		[XmlAttribute("Md5")]
		public string Md5 { get; set; }

		[XmlAttribute("Url")]
		public string Url { get; set; }

		[XmlAttribute("GzUrl")]
		public string GzUrl { get; set; }
	}
}
