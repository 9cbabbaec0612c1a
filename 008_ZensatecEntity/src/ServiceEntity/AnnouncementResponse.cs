/*
 * Maps an Announcement XML document whose Url child elements each carry Text, AnchorText and Href
 * attributes into an array of link announcements.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	[XmlRoot("Announcement")]
	public class AnnouncementResponse
	{
		[XmlElement("Url")]
		public UrlAnnouncement[] UrlAnnouncements { get; set; }
	}

	public class UrlAnnouncement
	{
		[XmlAttribute("Text")]
		public string Text { get; set; }

		[XmlAttribute("AnchorText")]
		public string AnchorText { get; set; }

		[XmlAttribute("Href")]
		public string Href { get; set; }
	}
}
