/*
 * Maps an Animes XML list in which each Anime element holds its values as attributes. The nullable
 * start date travels through a proxy attribute.
 */
using System;
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	[XmlRoot("Animes")]
	public class AnimeListResponse
	{
		[XmlElement("Anime")]
		public AnimeDetails[] Animes { get; set; }
	}

	public class AnimeDetails
	{
		[XmlAttribute]
		public int AnimeId { get; set; }

		[XmlAttribute]
		public string AnimeTitle { get; set; }

		[XmlAttribute]
		public int TypeId { get; set; }

		[XmlIgnore]
		public DateTime? StartDate { get; set; }

		/// <summary>
		/// XmlSerializer cannot write a nullable type as an attribute, so this non-nullable proxy
		/// carries StartDate. A null StartDate reads here as DateTime.MinValue.
		/// </summary>
		[XmlAttribute("StartDate")]
		public DateTime StartDateValue
		{
			get { return StartDate.GetValueOrDefault(); }
			set { StartDate = value; }
		}

		/// <summary>
		/// Follows XmlSerializer's Specified convention: when StartDate is null, the StartDate
		/// attribute is left out. Setting this to false clears StartDate.
		/// </summary>
		[XmlIgnore]
		public bool StartDateValueSpecified
		{
			get { return StartDate.HasValue; }
			set { if (!value) StartDate = null; }
		}

		[XmlAttribute]
		public string ImageUrl { get; set; }

		[XmlAttribute]
		public int EpisodeCount { get; set; }

		[XmlAttribute]
		public bool IsFavorited { get; set; }
	}
}
