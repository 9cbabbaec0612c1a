/*
 * Serializes a PostMatch XML element that ties a file name and hash to an episode id, with user id
 * and token attributes.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	[XmlRoot("PostMatch")]
	public class PostMatchItem
	{
		[XmlAttribute]
		public int UserId;

		[XmlAttribute]
		public int Token;

		[XmlAttribute]
		public string FileName;

		[XmlAttribute]
		public string Hash;

		[XmlAttribute]
		public long EpisodeId;
	}
}
