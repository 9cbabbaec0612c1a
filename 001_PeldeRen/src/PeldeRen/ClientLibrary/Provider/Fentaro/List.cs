/*
 * Plain data holder for one list entry in JSON, bound by Json.NET through the key named on each
 * property, with no behavior. It overlaps BangumiInfo but adds user, tag and URL fields and types
 * releaseDate loosely.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace PeldeRen.ClientLibrary.Provider.Fentaro
{
    /// <summary>
    /// Naming this class List does not clash with the generic List&lt;T&gt; used for its members,
    /// because C# tells the two apart by their number of type parameters.
    /// </summary>
    public class List
    {
        [JsonProperty("contentId")]
        public string contentId { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        [JsonProperty("description")]
        public string description { get; set; }

        /// <summary>
        /// Stays null when the key is absent, as channelIds below does.
        /// </summary>
        [JsonProperty("tags")]
        public List<string> tags { get; set; }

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

        [JsonProperty("avatar")]
        public string avatar { get; set; }

        [JsonProperty("titleImg")]
        public string titleImg { get; set; }

        [JsonProperty("username")]
        public string username { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET stores whatever the token yields at run time, such as a
        /// number or a string. Readers must check the runtime type before using it, unlike the long
        /// used in BangumiInfo.
        /// </summary>
        [JsonProperty("releaseDate")]
        public object releaseDate { get; set; }

        [JsonProperty("recommend")]
        public bool recommend { get; set; }

        [JsonProperty("status")]
        public int status { get; set; }

        [JsonProperty("url")]
        public string url { get; set; }

        [JsonProperty("channelIds")]
        public List<int> channelIds { get; set; }

        [JsonProperty("sourceType")]
        public string sourceType { get; set; }

        [JsonProperty("time")]
        public int time { get; set; }

        [JsonProperty("display")]
        public int display { get; set; }

        [JsonProperty("contentSize")]
        public int contentSize { get; set; }

        [JsonProperty("tudouDomain")]
        public int tudouDomain { get; set; }

        [JsonProperty("isDisabled")]
        public int isDisabled { get; set; }

        /// <summary>
        /// Held as a string, unlike the int counters above, so any arithmetic on it needs an
        /// explicit parse.
        /// </summary>
        [JsonProperty("followedCount")]
        public string followedCount { get; set; }

        [JsonProperty("contributes")]
        public string contributes { get; set; }

        [JsonProperty("signature")]
        public string signature { get; set; }

        [JsonProperty("danmakuSize")]
        public int danmakuSize { get; set; }

        [JsonProperty("isArticle")]
        public int isArticle { get; set; }

        [JsonProperty("year")]
        public int year { get; set; }
    }
}
