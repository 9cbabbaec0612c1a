/*
 * Carries the current user id and token together with a user name, a password and a timestamp.
 */
namespace Zensatec.Entity.ServiceEntity
{
	public class RelateMainUserRequest
	{
		public int UserId { get; set; }

		public int Token { get; set; }

		public string UserName { get; set; }

		public string Password { get; set; }

		public long Timestamp { get; set; }
	}
}
