namespace Zensatec.Entity.ServiceEntity
{
	/// <summary>
	/// Asks for a user's play history; posted encrypted as a whole.
	/// </summary>
	public class PlayHistoryRequest
	{
		public int UserId { get; set; }

		public int Token { get; set; }
	}
}
