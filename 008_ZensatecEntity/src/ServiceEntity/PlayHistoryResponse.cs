using System;
using System.Xml;
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// PlayHistory elements sit directly under the PlayHistories root with no wrapper.
	/// PlayHistories is a public field, which XmlSerializer reads just like a property.
	/// </summary>
	[XmlRoot("PlayHistories")]
	public class PlayHistoryResponse
	{
		/// <summary>
		/// 获取或设置播放历史列表
		/// </summary>
		[XmlElement("PlayHistory")] 
		public PlayHistoryAnimeItem[] PlayHistories;
	}

	/// <summary>
	/// This XmlRoot applies only when the type is serialized on its own. Inside
	/// PlayHistoryResponse, the element name comes from the XmlElement on the field. Episode
	/// elements repeat directly inside each PlayHistory element, and BangumiInfo is a single child
	/// element that stays null when absent.
	/// </summary>
	[XmlRoot("PlayHistory")]
	public class PlayHistoryAnimeItem
	{
		/// <summary>
		/// 获取或设置番剧Id
		/// </summary>
		[XmlAttribute("AnimeId")] 
		public int AnimeId { get; set; }

		/// <summary>
		/// 获取或设置番剧标题
		/// </summary>
		[XmlAttribute("AnimeTitle")] 
		public string AnimeTitle { get; set; }

		/// <summary>
		/// 获取或设置图片的Url
		/// </summary>
		[XmlAttribute("ImageUrl")] 
		public string ImageUrl { get; set; }

		/// <summary>
		/// 获取或设置是否收藏该番剧
		/// </summary>
		[XmlAttribute("IsFavorite")] 
		public bool IsFavorite { get; set; }

		/// <summary>
		/// 获取或设置搜索关键字
		/// </summary>
		[XmlAttribute("SearchKeyword")] 
		public string SearchKeyword { get; set; }

		/// <summary>
		/// 获取该番剧的所有剧集列表
		/// </summary>
		[XmlElement("Episode")] 
		public PlayHistoryEpisodeItem[] Episodes { get; set; }

        /// <summary>
        /// 获取该番剧的详细信息
        /// </summary>
        [XmlElement("BangumiInfo")]
        public BangumiInfo BangumiInfo { get; set; }
	}

    /// <summary>
    /// 表示番剧详细信息
    /// </summary>
    public class BangumiInfo
    {
        /// <summary>
        /// 获取或设置Bgm.Tv的番剧ID
        /// </summary>
        public int SubjectId { get; set; }

        /// <summary>
        /// 获取或设置Bgm.Tv的Url
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 获取或设置简介
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 获取或设置评分
        /// </summary>
        public decimal RatingScore { get; set; }

        /// <summary>
        /// 获取或设置评分人数
        /// </summary>
        public int RatingTotal { get; set; }
    }

	/// <summary>
	/// 表示一个剧集
	/// </summary>
	public class PlayHistoryEpisodeItem
	{
		/// <summary>
		/// 获取或设置剧集ID
		/// </summary>
		[XmlAttribute("EpisodeId")] 
		public long EpisodeId { get; set; }

		/// <summary>
		/// 获取或设置剧集标题
		/// </summary>
		[XmlAttribute("EpisodeTitle")] 
		public string EpisodeTitle { get; set; }

		/// <summary>
		/// 获取或设置剧集是否已经放送
		/// </summary>
		[XmlAttribute("IsOnAir")] 
		public bool IsOnAir { get; set; }

		/// <summary>
		/// 获取或设置最近观看日期
		/// </summary>
		[XmlAttribute("Time")] 
		public string Time { get; set; }
		
		/// <summary>
		/// 获取或设置剧集上映日期
		/// </summary>
		[XmlIgnore]
		public DateTime? AirDate { get; set; }

		/// <summary>
		/// AirDate as written in the AirDate attribute
		/// </summary>
		[XmlAttribute("AirDate")]
		public string AirDateText
		{
			get { return AirDate.HasValue ? XmlConvert.ToString(AirDate.Value, XmlDateTimeSerializationMode.RoundtripKind) : null; }
			set { AirDate = string.IsNullOrEmpty(value) ? null : XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind); }
		}
	}
}
