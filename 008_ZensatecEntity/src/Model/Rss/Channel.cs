/*
 * XML serialization mapping for an RSS channel, where each repeated item element becomes one entry
 * in the Item list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zensatec.Entity.Model.Rss
{
    [XmlRoot(ElementName = "channel")]
    public class Channel
    {
        [XmlElement(ElementName = "item")]
        public List<Item> Item { get; set; }
    }
}
