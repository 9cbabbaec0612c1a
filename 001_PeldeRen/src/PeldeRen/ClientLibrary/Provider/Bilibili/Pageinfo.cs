using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    /// <summary>
    /// 信息页面集合
    /// </summary>
    public class Pageinfo
    {
        /// <summary>
        /// 特别信息 可能为空
        /// </summary>
        [JsonProperty("special")]
        public Bangumi Special { get; set; }

        /// <summary>
        /// 上传用户信息
        /// </summary>
        [JsonProperty("upuser")]
        public Bangumi Upuser { get; set; }

        /// <summary>
        /// 找到的bangumi信息
        /// </summary>
        [JsonProperty("bangumi")]
        public Bangumi Bangumi { get; set; }
        /// <summary>
        /// 找到的话题信息
        /// </summary>
        [JsonProperty("topic")]
        public Bangumi Topic { get; set; }
        /// <summary>
        /// 找到的视频信息
        /// </summary>
        [JsonProperty("video")]
        public Bangumi Video { get; set; }
    }
}
