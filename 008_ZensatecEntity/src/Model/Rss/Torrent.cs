/*
 * XML mapping for a torrent element that holds only its pubDate text.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.Model.Rss
{
    [XmlRoot(ElementName = "torrent")]
    public class Torrent
    {
        [XmlElement(ElementName = "pubDate")]
        public string? PubDate { get; set; }
    }
}
