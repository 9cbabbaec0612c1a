/*
 * Models a ChannelList XML document of Channel elements plus a Hash element, and converts a
 * channel into a MatchResult so that channels can use that result type.
 */
using System;
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
    public static class TvChannelExtensions
    {
        /// <summary>
        /// Uses the channel name as the title and its id as the episode id, with an empty episode
        /// title, zero shift and a fixed type of 99.
        /// </summary>
        public static MatchResult ToMatchResult(this TvChannelItem channel)
        {
            return new MatchResult
            {
                AnimeTitle = channel.ChannelName,
                EpisodeTitle = "",
                EpisodeId = channel.ChannelId,
                Shift = 0,
                Type = 99,
            };
        }
    }

    [XmlRoot("Channel")]
    public class TvChannelItem
    {
        [XmlAttribute]
        public string ChannelId { get; set; }
        [XmlAttribute]
        public string ChannelName { get; set; }
        [XmlAttribute]
        public string Address { get; set; }
        [XmlAttribute]
        public int UserId { get; set; }
        [XmlAttribute]
        public bool Recommend { get; set; }

        public override string ToString()
        {
            // Joins id and name with no separator, so id 5 and name News give 5News.
            return ChannelId + ChannelName;
        }
    }

    [XmlRoot("ChannelList")]
    public class TvChannelList
    {
        [XmlElement("Channel")] public TvChannelItem[] ChannelList;
        [XmlElement("Hash")] public string Hash;
    }
}
