using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示首页推荐项目对象的基类
	/// </summary>
	public abstract class InterestItem
	{
		/// <summary>
		/// 获取或设置推荐项目在首页上的顺序
		/// </summary>
		[XmlAttribute]
		public int Order { get; set; }
	}
}
