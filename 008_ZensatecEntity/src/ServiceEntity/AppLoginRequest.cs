/*
 * Carries a source, a user id, an access token and a timestamp for an app login.
 */
namespace Zensatec.Entity.ServiceEntity
{
	public class AppLoginRequest
	{
		public string Source { get; set; }

		public string UserId { get; set; }

		public string AccessToken { get; set; }

		public long Timestamp { get; set; }
	}
}
