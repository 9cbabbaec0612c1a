using System;
using System.Collections.Generic;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 按 Id 比较两项
	/// </summary>
	internal class IdEqualityComparer<T> : IEqualityComparer<T> where T : class
	{
		private readonly Func<T, int> getId;

		public IdEqualityComparer(Func<T, int> getId)
		{
			this.getId = getId;
		}

		public bool Equals(T x, T y)
		{
			return ReferenceEquals(x, y) || (x != null && y != null && getId(x) == getId(y));
		}

		public int GetHashCode(T obj)
		{
			return getId(obj);
		}
	}
}
