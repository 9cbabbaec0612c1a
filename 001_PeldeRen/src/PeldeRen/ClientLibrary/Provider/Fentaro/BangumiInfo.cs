/*
 * Plain data holder for one JSON object with no logic of its own. Json.NET fills each property
 * from the key named in its JsonProperty attribute, so the property types must match the incoming
 * values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace PeldeRen.ClientLibrary.Provider.Fentaro
{
    public class BangumiInfo
    {
        [JsonProperty("contentId")]
        public string contentId { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        [JsonProperty("description")]
        public string description { get; set; }

        /// <summary>
        /// Like the other int and bool members, an absent key leaves the default 0 or false, which
        /// cannot be told apart from a sent zero, while an explicit JSON null throws because the
        /// type is not nullable.
        /// </summary>
        [JsonProperty("channelId")]
        public int channelId { get; set; }

        [JsonProperty("parentChannelId")]
        public int parentChannelId { get; set; }

        [JsonProperty("views")]
        public int views { get; set; }

        [JsonProperty("stows")]
        public int stows { get; set; }

        [JsonProperty("comments")]
        public int comments { get; set; }

        [JsonProperty("userId")]
        public int userId { get; set; }

        [JsonProperty("titleImg")]
        public string titleImg { get; set; }

        /// <summary>
        /// Read as a 64-bit integer. A JSON null or a non-numeric value here makes deserialization
        /// throw.
        /// </summary>
        [JsonProperty("releaseDate")]
        public long releaseDate { get; set; }

        [JsonProperty("recommend")]
        public bool recommend { get; set; }

        [JsonProperty("status")]
        public int status { get; set; }

        [JsonProperty("time")]
        public int time { get; set; }

        [JsonProperty("lastVideoName")]
        public string lastVideoName { get; set; }

        [JsonProperty("display")]
        public int display { get; set; }

        [JsonProperty("contentSize")]
        public int contentSize { get; set; }

        [JsonProperty("tudouDomain")]
        public int tudouDomain { get; set; }

        [JsonProperty("year")]
        public int year { get; set; }

        /// <summary>
        /// An absent key leaves these lists null rather than empty, so callers must check before
        /// iterating.
        /// </summary>
        [JsonProperty("videoIds")]
        public List<string> videoIds { get; set; }

        [JsonProperty("groupIds")]
        public List<string> groupIds { get; set; }

        [JsonProperty("episodeName")]
        public List<string> episodeName { get; set; }

        [JsonProperty("finishedStatus")]
        public int finishedStatus { get; set; }
    }
}
