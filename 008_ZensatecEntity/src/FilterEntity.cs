/*
 * Maps a FilterItems XML list: each FilterItem's text is the filter string, and its IsRegex
 * attribute is a flag.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity
{
	[XmlRoot("FilterItems")]
	public class FilterDefination
	{
		[XmlElement("FilterItem")]
		public FilterItem[] FilterItems;
	}

	public class FilterItem
	{
		[XmlAttribute]
		public bool IsRegex { get; set; }

		[XmlText]
		public string FilterString { get; set; }
	}
}
