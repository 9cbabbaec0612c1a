/*
 * Binds one video entry from JSON through Json.NET. Counters such as favorites, play and review
 * are held as long, while aid, typeid and duration are kept as strings.
 */
using System;

using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    public class OtherVideo
    {
        [JsonProperty("favorites")]
        public long Favorites { get; set; }

        [JsonProperty("review")]
        public long Review { get; set; }
        
        [JsonProperty("author")]
        public string Author { get; set; }

        [JsonProperty("arcrank")]
        public string Arcrank { get; set; }

        /// <summary>
        /// Stored as text, so Json.NET turns a numeric aid into its string form instead of
        /// rejecting it.
        /// </summary>
        [JsonProperty("aid")]
        public string Aid { get; set; }

        [JsonProperty("arcurl")]
        public string Arcurl { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// A missing badgepay reads as false.
        /// </summary>
        [JsonProperty("badgepay")]
        public bool Badgepay { get; set; }

        /// <summary>
        /// Kept as raw text; any arithmetic on it needs parsing first.
        /// </summary>
        [JsonProperty("duration")]
        public string Duration { get; set; }

        [JsonProperty("pic")]
        public string Pic { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// Null when hit_columns is absent.
        /// </summary>
        [JsonProperty("hit_columns")]
        public string[] HitColumns { get; set; }

        [JsonProperty("mid")]
        public long Mid { get; set; }

        /// <summary>
        /// Pubdate and Senddate stay raw longs; nothing here converts them to DateTime.
        /// </summary>
        [JsonProperty("pubdate")]
        public long Pubdate { get; set; }

        [JsonProperty("play")]
        public long Play { get; set; }

        [JsonProperty("rank_score")]
        public long RankScore { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("tag")]
        public string Tag { get; set; }

        [JsonProperty("senddate")]
        public long Senddate { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("typename")]
        public string Typename { get; set; }

        [JsonProperty("typeid")]
        public string Typeid { get; set; }

        [JsonProperty("video_review")]
        public long VideoReview { get; set; }
    }
}
