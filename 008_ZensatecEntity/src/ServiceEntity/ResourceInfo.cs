using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示资源搜索返回的一项资源
	/// </summary>
	public class ResourceInfo
	{
		public string Title { get; set; }

		public string Magnet { get; set; }

		public string PublishDate { get; set; }

		public double FileSizeInMB { get; set; }

		public int SubgroupId { get; set; }

		public string SubgroupName { get; set; }

		public int TypeId { get; set; }

		public string TypeName { get; set; }

		/// <summary>
		/// An unparsable PublishDate gives DateTime.MinValue.
		/// </summary>
		[XmlIgnore]
		[JsonIgnore]
		public DateTime PublishDateTime
		{
			get
			{
				DateTime publishDateTime;
				return DateTime.TryParse(PublishDate, out publishDateTime) ? publishDateTime : DateTime.MinValue;
			}
		}
	}
}
