/*
 * Maps a Types XML document; each Type child becomes one TypeInfo entry.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	[XmlRoot("Types")]
	public class TypeList
	{
		/// <summary>
		/// 获取或设置类型列表内容
		/// </summary>
		[XmlElement("Type")]
		public TypeInfo[] Types { get; set; }
	}
}
