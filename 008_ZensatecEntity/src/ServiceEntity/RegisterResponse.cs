/*
 * Holds a registration result: a Success flag, an error message, a user id, a token and a JWT.
 */
namespace Zensatec.Entity.ServiceEntity
{
	public class RegisterResponse
	{
		public bool Success { get; set; }

		public string ErrorMessage { get; set; }

		public int UserId { get; set; }

		public int Token { get; set; }

        public string JwtToken { get; set; }
    }
}
