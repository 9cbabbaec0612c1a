/*
 * Maps a Resources XML document that has a HasMore attribute and Resource and ExtraResource
 * children. ExtraResources starts as an empty array, so a list built in code has it non-null.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	[XmlRoot("Resources")]
	public class ResourceList
	{
		/// <summary>
		/// 获取或设置是否有更多内容没有显示
		/// </summary>
		[XmlAttribute("HasMore")] 
		public bool HasMore { get; set; }

		/// <summary>
		/// 获取或设置资源列表的内容
		/// </summary>
		[XmlElement("Resource")] 
		public ResourceInfo[] Resources { get; set; }

		/// <summary>
		/// 获取或设置附加资源列表的内容
		/// </summary>
		[XmlElement("ExtraResource")]
		public ResourceInfo[] ExtraResources { get; set; } = new ResourceInfo[0];
	}
}
