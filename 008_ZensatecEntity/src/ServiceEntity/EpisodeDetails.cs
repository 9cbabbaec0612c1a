/*
 * Maps an Episodes XML document into episode entries whose ids and titles are attributes.
 * EpisodeId is a long, while AnimeId is an int.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	[XmlRoot("Episodes")]
	public class EpisodeListResponse
	{
		[XmlElement("Episode")]
		public EpisodeDetails[] Episodes { get; set; }
	}

	public class EpisodeDetails
	{
		[XmlAttribute]
		public long EpisodeId { get; set; }

		[XmlAttribute]
		public int AnimeId { get; set; }

		[XmlAttribute]
		public string AnimeTitle { get; set; }

		[XmlAttribute]
		public string EpisodeTitle { get; set; }
	}
}
