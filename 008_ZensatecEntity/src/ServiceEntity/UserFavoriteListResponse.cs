/*
 * Models a Favorites XML document of repeated Favorite elements, each describing one favorited
 * anime and its episode counts as child elements.
 */
using System;
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
    [XmlRoot("Favorites")]
    public class UserFavoriteListResponse
    {
        [XmlElement("Favorite")]
        public UserFavoriteDetails[] Favorites { get; set; }
    }

    public class UserFavoriteDetails
    {
        [XmlElement]
        public int AnimeId { get; set; }
        [XmlElement]
        public string AnimeTitle { get; set; }
        /// <summary>
        /// XmlSerializer reads and writes this in the xsd:dateTime text format.
        /// </summary>
        [XmlElement]
        public DateTime LastUpdate { get; set; }
        [XmlElement]
        public string ImageUrl { get; set; }
        [XmlElement]
        public int EpisodeTotal { get; set; }
        [XmlElement]
        public int EpisodeWatched { get; set; }
        [XmlElement]
        public bool IsOnAir { get; set; }
    }
}
