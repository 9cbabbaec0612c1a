/*
 * XML mapping for an RSS enclosure element, read entirely from its attributes. The length value
 * stays a string, so callers must parse it themselves.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.Model.Rss
{
    [XmlRoot(ElementName = "enclosure")]
    public class Enclosure
    {
        [XmlAttribute(AttributeName = "type")]
        public string? Type { get; set; }

        [XmlAttribute(AttributeName = "length")]
        public string? Length { get; set; }

        [XmlAttribute(AttributeName = "url")]
        public string? Url { get; set; }
    }
}
