using System;
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
    /// <summary>
    /// 表示追番队列简介的统一返回值
    /// </summary>
    [XmlRoot("BangumiQueueIntro")]
    public class BangumiQueueIntroResponse
    {
        /// <summary>
        /// 获取或设置是否有更多追番未显示
        /// </summary>
        [XmlAttribute("HasMore")]
        public bool HasMore { get; set; }

        /// <summary>
        /// 获取或设置追番列表
        /// </summary>
        [XmlArray("BangumiList")]
        [XmlArrayItem("Intro")]
        public BangumiQueueIntro[] BangumiList { get; set; }
    }


    /// <summary>
    /// 表示追番队列简介信息
    /// </summary>
    public class BangumiQueueIntro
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
        /// 获取或设置最近一话的标题
        /// </summary>
        public string EpisodeTitle { get; set; }

        /// <summary>
        /// 获取或设置最近一话的上映日期
        /// </summary>
        public DateTime AirDate { get; set; }

        /// <summary>
        /// 获取或设置番剧缩略图地址
        /// </summary>
        public string ImageUrl { get; set; }

        /// <summary>
        /// 获取或设置简介
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 获取或设置是否在放送中
        /// </summary>
        public bool IsOnAir { get; set; }
    }
}
