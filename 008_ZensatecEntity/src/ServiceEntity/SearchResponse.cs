/*
 * Describes a SearchResult XML document: a HasMore flag plus repeated Anime elements, each holding
 * repeated Episode elements, with all scalars stored as attributes.
 */
using System;
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
    [XmlRoot("SearchResult")]
    public class SearchResponse
    {
        [XmlAttribute]
        public bool HasMore { set; get; }
        /// <summary>
        /// Anime elements sit directly under the root, with no wrapping container element.
        /// </summary>
        [XmlElement("Anime")]
        public Anime[] Animes { set; get; }
    }

    public class Anime
    {
        [XmlAttribute]
        public string Title { set; get; }
        [XmlAttribute]
        public int Type { set; get; }

        [XmlElement("Episode")]
        public Episode[] Episodes { set; get; }
    }

    public class Episode
    {
        [XmlAttribute]
        public int Id { set; get; }
        [XmlAttribute]
        public string Title { set; get; }
    }

}
