using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示"PopularTorrentsInterest"推荐项目对象（"PopularTorrents"分类）
	/// </summary>
	public class PopularTorrentsInterest : InterestItem
	{
		/// <summary>
		/// 获取或设置"Torrents"推荐项目内的内容
		/// </summary>
		[XmlElement("Torrent")] public PopularTorrent[] Torrents { get; set; }
	}

	/// <summary>
	/// 表示"PopularTorrent"推荐项目内的内容（"PopularTorrents"分类）
	/// </summary>
	public class PopularTorrent
	{
		/// <summary>
		/// 获取或设置"Name"推荐项目内的内容
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// 获取或设置"Magnet"推荐项目内的内容
		/// </summary>
		public string Magnet { get; set; }

		/// <summary>
		/// 获取或设置"Hot"推荐项目内的内容
		/// </summary>
		public int Hot { get; set; }
	}
}
