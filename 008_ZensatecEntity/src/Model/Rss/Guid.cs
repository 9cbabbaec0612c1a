/*
 * XML mapping for an RSS guid that holds the isPermaLink attribute and the element's text, both
 * kept as raw strings.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.Model.Rss
{
    [XmlRoot(ElementName = "guid")]
    public class Guid
    {
        [XmlAttribute(AttributeName = "isPermaLink")]
        public string? IsPermaLink { get; set; }

        [XmlText]
        public string? Text { get; set; }
    }
}
