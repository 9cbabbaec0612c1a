using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示"BangumiInterest"推荐项目对象（"Bangumi"分类）
	/// </summary>
	public class BangumiInterest : InterestItem
	{
		/// <summary>
		/// 获取或设置"BangumiOfDays"推荐项目内的内容
		/// </summary>
		[XmlElement("BangumiOfDay")] public BangumiOfDay[] BangumiOfDays { get; set; }
	}

	/// <summary>
	/// 表示"BangumiOfDay"推荐项目内的内容（"Bangumi"分类）
	/// </summary>
	public class BangumiOfDay
	{
		/// <summary>
		/// 获取或设置"DayOfWeek"推荐项目内的内容
		/// </summary>
		public int DayOfWeek { get; set; }

		/// <summary>
		/// 获取或设置"BangumiDetails"推荐项目内的内容
		/// </summary>
		[XmlElement("Bangumi")] public BangumiDetails[] BangumiDetails { get; set; }
	}

	/// <summary>
	/// 表示"BangumiDetails"推荐项目内的内容项（"Bangumi"分类）
	/// </summary>
	public class BangumiDetails
	{
		/// <summary>
		/// 获取或设置"Name"推荐项目内容项内的内容
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// 获取或设置"Keyword"推荐项目内容项内的内容
		/// </summary>
		public string Keyword { get; set; }

		/// <summary>
		/// 获取或设置"ImageUrl"推荐项目内容项内的内容
		/// </summary>
		public string ImageUrl { get; set; }

		/// <summary>
		/// 获取或设置"AnimeId"推荐项目内容项内的内容
		/// </summary>
		public int AnimeId { get; set; }

		/// <summary>
		/// 获取或设置是否已经是追番的一部分
		/// </summary>
		public bool IsFavorite { get; set; }

		/// <summary>
		/// 获取或设置"BangumiGroupDetails"推荐项目内容项内的内容
		/// </summary>
		[XmlArray("Groups")]
		[XmlArrayItem("Group")]
		public BangumiGroupDetails[] Groups { get; set; }
	}

	/// <summary>
	/// 表示"BangumiGroupDetails"推荐项目内的内容项内容信息（"Bangumi"分类）
	/// </summary>
	public class BangumiGroupDetails
	{
		/// <summary>
		/// 获取或设置"GroupName"，"BangumiDetails"推荐项目内容项内容信息的内容
		/// </summary>
		[XmlAttribute("GroupName")]
		public string GroupName { get; set; }

		/// <summary>
		/// 获取或设置"SearchUrl"，"BangumiDetails"推荐项目内容项内容信息的内容
		/// </summary>
		[XmlAttribute("SearchUrl")]
		public string SearchUrl { get; set; }
	}
}
