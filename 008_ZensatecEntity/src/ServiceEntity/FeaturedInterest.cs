namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示"FeaturedInterest"推荐项目对象（"Featured"分类）
	/// </summary>
	public class FeaturedInterest : InterestItem
	{
		public string Title { get; set; }

		public string Category { get; set; }

		public string Introduction { get; set; }

		public string ImageUrl { get; set; }

		public string Url { get; set; }
	}
}
