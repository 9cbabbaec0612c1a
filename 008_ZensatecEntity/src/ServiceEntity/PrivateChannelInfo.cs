namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// 表示私有频道的信息；时间为服务返回的文本
	/// </summary>
	public class PrivateChannelInfo
	{
		public string Address { get; set; }

		public string StartTime { get; set; }

		public string EndTime { get; set; }

		public string CurrentTime { get; set; }

		public string Token { get; set; }

		public int Rank { get; set; }
	}
}
