/*
 * Pairs a password reset request (user name, email, timestamp) with its response (a success flag
 * and an error message).
 */
namespace Zensatec.Entity.ServiceEntity
{
	public class ResetPasswordRequest
	{
		public string UserName { get; set; }

		public string Email { get; set; }

		public long Timestamp { get; set; }
	}

	public class ResetPasswordResponse
	{
		public bool Success { get; set; }

		public string ErrorMessage { get; set; }
	}
}
