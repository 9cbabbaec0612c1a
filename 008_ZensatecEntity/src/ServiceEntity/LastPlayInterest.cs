namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示"LastPlayInterest"推荐项目对象（"LastPlay"分类）
	/// </summary>
	public class LastPlayInterest : InterestItem
	{
	}
}
