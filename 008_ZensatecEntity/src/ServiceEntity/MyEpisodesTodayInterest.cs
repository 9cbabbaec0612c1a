using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示"MyEpisodesTodayInterest"推荐项目对象（"MyEpisodesToday"分类）
	/// </summary>
	public class MyEpisodesTodayInterest : InterestItem
	{
		/// <summary>
		/// 获取或设置"Episodes"推荐项目内的内容
		/// </summary>
		[XmlElement("Episode")] public MyEpisode[] Episodes { get; set; }
	}

	/// <summary>
	/// 表示"MyEpisodesTodayInterest"推荐项目内的内容项（"MyEpisodesToday"分类）
	/// </summary>
	public class MyEpisode
	{
		/// <summary>
		/// 获取或设置"EpisodeDetails"推荐项目内的内容
		/// </summary>
		[XmlElement("EpisodeDetails")] public EpisodeDetails EpisodeDetails { get; set; }

		/// <summary>
		/// 获取或设置"BangumiDetails"推荐项目内的内容
		/// </summary>
		[XmlElement("BangumiDetails")] public BangumiDetails BangumiDetails { get; set; }
	}
}
