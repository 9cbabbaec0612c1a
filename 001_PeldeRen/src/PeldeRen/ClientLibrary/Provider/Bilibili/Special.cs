/*
 * Maps one JSON object for a 汇总视频信息 record onto a plain Json.NET data object. Each property is
 * bound to one JSON key by its JsonProperty attribute, so renaming a C# property keeps
 * deserialization working, but changing a key string does not. Entries nested under "videos" are
 * read into Video objects in the Videos array.
 */
using System;
using Newtonsoft.Json;
namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    /// <summary>
    /// 汇总视频信息
    /// </summary>
    public class Special
    {
        /// <summary>
        /// A key missing from the JSON leaves its property at the default: 0 for long, and null for
        /// strings and arrays.
        /// </summary>
        [JsonProperty("favourite")]
        public long Favourite { get; set; }
        [JsonProperty("rank_score")]
        public long RankScore { get; set; }
        [JsonProperty("bgmcount")]
        public long Bgmcount { get; set; }
        [JsonProperty("attention")]
        public long Attention { get; set; }
        [JsonProperty("arcurl")]
        public string Arcurl { get; set; }
        [JsonProperty("author")]
        public string Author { get; set; }
        [JsonProperty("count")]
        public long Count { get; set; }
        [JsonProperty("click")]
        public long Click { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        /// <summary>
        /// Mid, Id and Spid are typed as strings, so Json.NET stores a numeric JSON value as its
        /// text.
        /// </summary>
        [JsonProperty("mid")]
        public string Mid { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("hit_columns")]
        public string[] HitColumns { get; set; }
        /// <summary>
        /// These time fields are kept as raw long values, and nothing here converts them to dates.
        /// </summary>
        [JsonProperty("lastupdate")]
        public long Lastupdate { get; set; }
        [JsonProperty("postdate")]
        public long Postdate { get; set; }
        [JsonProperty("pic")]
        public string Pic { get; set; }
        [JsonProperty("pubdate")]
        public long Pubdate { get; set; }
        [JsonProperty("styles")]
        public string Styles { get; set; }
        [JsonProperty("spcount")]
        public long Spcount { get; set; }
        [JsonProperty("season_id")]
        public long SeasonId { get; set; }
        [JsonProperty("spid")]
        public string Spid { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("typeurl")]
        public string Typeurl { get; set; }
        [JsonProperty("tag")]
        public string Tag { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        /// <summary>
        /// A missing "videos" key leaves this null, not an empty array, so check it before
        /// iterating.
        /// </summary>
        [JsonProperty("videos")]
        public Video[] Videos { get; set; }
    }
}
