/*
 * XML mapping for one RSS item element. Every field is nullable and stays a raw string, including
 * dates, size and info hash, so callers must parse them.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.Model.Rss
{
    [XmlRoot(ElementName = "item")]
    public class Item
    {
        [XmlElement(ElementName = "link")]
        public string? Link { get; set; }

        [XmlElement(ElementName = "title")]
        public string? Title { get; set; }

        [XmlElement(ElementName = "description")]
        public string? Description { get; set; }

        /// <summary>
        /// A pubDate can appear both on the item and inside this nested torrent element, and the
        /// two are mapped separately.
        /// </summary>
        [XmlElement(ElementName = "torrent")]
        public Torrent? Torrent { get; set; }

        [XmlElement(ElementName = "enclosure")]
        public Enclosure? Enclosure { get; set; }

        [XmlElement("pubDate")]
        public string? PubDate { get; set; }

        [XmlElement("infoHash")]
        public string? InfoHash { get; set; }

        [XmlElement("size")]
        public string? Size { get; set; }
    }
}
