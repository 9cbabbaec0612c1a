using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示"DailyTipsInterest"推荐项目对象（"DailyTips"分类）
	/// </summary>
	public class DailyTipsInterest : InterestItem
	{
		/// <summary>
		/// 获取或设置"Text"推荐项目内的内容
		/// </summary>
		[XmlText] public string Text { get; set; }
	}
}
