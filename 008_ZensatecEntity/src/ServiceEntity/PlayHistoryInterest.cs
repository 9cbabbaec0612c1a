using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示"PlayHistoryInterest"推荐项目对象（"PlayHistory"分类）
	/// </summary>
	public class PlayHistoryInterest : InterestItem
	{
		/// <summary>
		/// 获取或设置"PlayHistory"推荐项目的内容
		/// </summary>
		[XmlElement("PlayHistory")] public PlayHistoryInterestItem[] PlayHistories { get; set; }
	}

	/// <summary>
	/// 表示"PlayHistory"推荐项目项对象（"PlayHistory"分类）
	/// </summary>
	public class PlayHistoryInterestItem
	{
		/// <summary>
		/// 获取或设置历史播放记录项标题
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// 获取或设置历史播放记录项图片地址
		/// </summary>
		public string ImageUrl { get; set; }

		/// <summary>
		/// 获取或设置历史播放记录项时间
		/// </summary>
		public string Time { get; set; }
	}
}
