namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示"AnnouncementInterest"推荐项目对象（"Announcement"分类）
	/// </summary>
	public class AnnouncementInterest : InterestItem
	{
		/// <summary>
		/// 获取或设置"Text"推荐项目内的内容
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// 获取或设置"AnchorText"推荐项目内的内容
		/// </summary>
		public string AnchorText { get; set; }

		/// <summary>
		/// 获取或设置"Url"推荐项目内的内容
		/// </summary>
		public string Url { get; set; }
	}
}
