/*
 * Maps a Subgroups XML document; each Subgroup child element becomes one SubgroupInfo entry.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	[XmlRoot("Subgroups")]
	public class SubgroupList
	{
		/// <summary>
		/// 获取或设置字幕组列表内容
		/// </summary>
		[XmlElement("Subgroup")]
		public SubgroupInfo[] Subgroups { get; set; }
	}
}
