namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示"WebPageInterest"推荐项目对象（"WebPage"分类）
	/// </summary>
	public class WebPageInterest : InterestItem
	{
		/// <summary>
		/// 获取或设置"Title"推荐项目内的内容
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// 获取或设置"Url"推荐项目内的内容
		/// </summary>
		public string Url { get; set; }
	}
}
