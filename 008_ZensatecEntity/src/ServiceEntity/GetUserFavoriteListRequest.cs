namespace Zensatec.Entity.ServiceEntity
{
	public class GetUserFavoriteListRequest
	{
		public int UserId { get; set; }

		public int Token { get; set; }

		public bool OnlyOnAir { get; set; }
	}
}
