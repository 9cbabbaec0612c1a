using System;
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
    /// <summary>
    /// 表示追番排队详情统一返回值
    /// </summary>
    [XmlRoot("BangumiQueueDetails")]
    public class BangumiQueueDetailsResponse
    {
        /// <summary>
        /// 获取或设置追番详情列表
        /// </summary>
        [XmlArray("BangumiList")]
        [XmlArrayItem("Details")]
        public BangumiQueueDetails[] BangumiList { get; set; }

        /// <summary>
        /// 获取或设置未指定观看日的追番列表
        /// </summary>
        [XmlArray("UnwatchedBangumiList")]
        [XmlArrayItem("Details")]
        public BangumiQueueDetails[] UnwatchedBangumiList { get; set; }
    }


    /// <summary>
    /// 表示追番队列详细信息
    /// </summary>
    public class BangumiQueueDetails
    {
        /// <summary>
        /// 获取或设置番剧ID
        /// </summary>
        public int AnimeId { get; set; }

        /// <summary>
        /// 获取或设置番剧标题
        /// </summary>
        public string AnimeTitle { get; set; }

        /// <summary>
        /// 获取或设置是否在放送中
        /// </summary>
        public bool IsOnAir { get; set; }

        /// <summary>
        /// 获取或设置番剧缩略图地址
        /// </summary>
        public string ImageUrl { get; set; }

        /// <summary>
        /// 获取或设置搜索关键词
        /// </summary>
        public string SearchKeyword { get; set; }

        /// <summary>
        /// 获取或设置最近观看日期
        /// </summary>
        public DateTime? LastWatched { get; set; }

        /// <summary>
        /// 获取或设置该番剧的所有剧集列表
        /// </summary>
        [XmlArray("Episodes")]
        [XmlArrayItem("Episode")]
        public BangumiQueueEpisodeDetails[] Episodes { get; set; }
    }

    /// <summary>
    /// 表示追番队列中的剧集详细信息
    /// </summary>
    public class BangumiQueueEpisodeDetails
    {
        /// <summary>
        /// 获取或设置剧集ID
        /// </summary>
        public long EpisodeId { get; set; }

        /// <summary>
        /// 获取或设置剧集标题
        /// </summary>
        public string EpisodeTitle { get; set; }

        /// <summary>
        /// 获取或设置剧集上映日期
        /// </summary>
        public DateTime? AirDate { get; set; }

        /// <summary>
        /// 获取或设置剧集的本地文件是否存在
        /// </summary>
        public bool IsLibraryFileExists { get; set; }
    }
}
