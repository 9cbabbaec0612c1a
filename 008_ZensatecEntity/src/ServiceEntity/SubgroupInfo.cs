using System.Collections.Generic;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示一个字幕组；Id 为 int.MinValue 时表示所有字幕组
	/// </summary>
	public class SubgroupInfo
	{
		public static readonly IEqualityComparer<SubgroupInfo> IdComparer = new IdEqualityComparer<SubgroupInfo>(info => info.Id);

		public int Id { get; set; }

		public string Name { get; set; }
	}
}
