using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示首页推荐返回结果
	/// </summary>
	[XmlRoot("Homepage")]
	public class HomepageResponse
	{
		/// <summary>
		/// 获取或设置搜索URL的格式
		/// </summary>
		public string SearchUrl { get; set; }

		/// <summary>
		/// 获取或设置推荐项目列表对象
		/// </summary>
		[XmlElement("Banner", typeof(BannerInterest))]
		[XmlElement("SearchResource", typeof(SearchResourceInterest))]
		[XmlElement("LastPlay", typeof(LastPlayInterest))]
		[XmlElement("PlayHistory", typeof(PlayHistoryInterest))]
		[XmlElement("Featured", typeof(FeaturedInterest))]
		[XmlElement("Wallpaper", typeof(WallpaperInterest))]
		[XmlElement("PopularTorrents", typeof(PopularTorrentsInterest))]
		[XmlElement("Announcement", typeof(AnnouncementInterest))]
		[XmlElement("DailyTips", typeof(DailyTipsInterest))]
		[XmlElement("WebPage", typeof(WebPageInterest))]
		[XmlElement("Bangumi", typeof(BangumiInterest))]
		[XmlElement("MyEpisodesToday", typeof(MyEpisodesTodayInterest))]
		public InterestItem[] InterestList { get; set; }
	}

	/// <summary>
	/// 表示"BannerInterest"推荐项目对象（"Banner"分类）
	/// </summary>
	public class BannerInterest : InterestItem
	{
		/// <summary>
		/// 获取或设置"BannerPages"推荐项目内的内容
		/// </summary>
		[XmlElement("BannerPage")]
		public BannerPage[] BannerPages { get; set; }
	}

	/// <summary>
	/// 表示"SearchResourceInterest"推荐项目对象（"SearchResource"分类）
	/// </summary>
	public class SearchResourceInterest : InterestItem
	{
		/// <summary>
		/// 获取或设置"EndPoint"推荐项目内的内容
		/// </summary>
		[XmlElement("EndPoint")]
		public string EndPoint { get; set; }
	}
}
