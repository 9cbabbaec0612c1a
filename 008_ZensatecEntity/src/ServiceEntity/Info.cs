using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示"Info"推荐项目内的内容（"Banner"分类）
	/// </summary>
	public class Info
	{
		/// <summary>
		/// 获取或设置"Body"推荐项目内的内容
		/// </summary>
		[XmlElement("Body")] public string Body { get; set; }
	}
}
