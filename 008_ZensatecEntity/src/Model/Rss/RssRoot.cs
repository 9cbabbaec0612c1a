/*
 * Root XML mapping for an rss document, holding its version attribute and a single channel
 * element.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.Model.Rss
{
    [XmlRoot(ElementName = "rss")]
    public class RssRoot
    {
        [XmlElement(ElementName = "channel")]
        public Channel Channel { get; set; }

        [XmlAttribute(AttributeName = "version")]
        public string? Version { get; set; }
    }
}
