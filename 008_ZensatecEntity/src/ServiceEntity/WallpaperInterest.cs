namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示"WallpaperInterest"推荐项目对象（"Wallpaper"分类）
	/// </summary>
	public class WallpaperInterest : InterestItem
	{
		/// <summary>
		/// 获取或设置推荐项目壁纸标题
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// 获取或设置推荐项目壁纸背景图片地址
		/// </summary>
		public string ImageUrl { get; set; }

		/// <summary>
		/// 获取或设置推荐项目壁纸简介
		/// </summary>
		public string Introduction { get; set; }

		/// <summary>
		/// 获取或设置推荐项目壁纸版权信息
		/// </summary>
		public string Copyright { get; set; }

		/// <summary>
		/// 获取或设置推荐项目壁纸近一步访问地址
		/// </summary>
		public string Url { get; set; }
	}
}
