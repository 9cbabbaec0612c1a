using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示"BannerPage"推荐项目内的内容（"Banner"分类）
	/// </summary>
	public class BannerPage
	{
		/// <summary>
		/// The banner's single content, read from an Info XML element.
		/// </summary>
		[XmlElement("Info")] public Info Info { get; set; }
	}
}
