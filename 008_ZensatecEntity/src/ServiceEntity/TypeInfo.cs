using System.Collections.Generic;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示一个资源类型；Id 为 int.MinValue 时表示所有类型
	/// </summary>
	public class TypeInfo
	{
		public static readonly IEqualityComparer<TypeInfo> IdComparer = new IdEqualityComparer<TypeInfo>(info => info.Id);

		public int Id { get; set; }

		public string Name { get; set; }
	}
}
