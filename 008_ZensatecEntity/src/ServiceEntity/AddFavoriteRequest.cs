/*
 * Carries a user id, a token and an anime id for adding a favorite.
 */
namespace Zensatec.Entity.ServiceEntity
{
	public class AddFavoriteRequest
	{
		public int UserId { get; set; }

		public int Token { get; set; }

		public int AnimeId { get; set; }
	}
}
