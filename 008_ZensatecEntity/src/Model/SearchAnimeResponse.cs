/*
 * Anime search response whose entries carry id, title, type, cover, start date, episode count,
 * rating and favorite flag. StringEnumConverter writes type as its enum member name, and
 * typeDescription carries separate text. SearchAnimeDetails is also the base of
 * SearchBangumiDetails, so fields added here appear in bangumi search results too.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Zensatec.Entity.Model
{
    public class SearchAnimeResponse : ResponseBase
    {
        public SearchAnimeDetails[] animes { get; set; }
    }

    public class SearchAnimeDetails
    {
        public int animeId { get; set; }
        public string animeTitle { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public AnimeType type { get; set; }
        public string typeDescription { get; set; }
        public string imageUrl { get; set; }
        /// <summary>
        /// 首播时间
        /// </summary>
        public DateTime? startDate { get; set; }
        /// <summary>
        /// 剧集数量
        /// </summary>
        public int episodeCount { get; set; }
        /// <summary>
        /// 评分
        /// </summary>
        public decimal rating { get; set; }
        /// <summary>
        /// 用户是否关注
        /// </summary>
        public bool isFavorited { get; set; }
    }
}
