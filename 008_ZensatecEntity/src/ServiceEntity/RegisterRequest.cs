namespace Zensatec.Entity.ServiceEntity
{
	public class RegisterRequest
	{
		public string UserName { get; set; }

		public string Password { get; set; }

		public string Email { get; set; }

		public string ScreenName { get; set; }

		public long Timestamp { get; set; }
	}
}
