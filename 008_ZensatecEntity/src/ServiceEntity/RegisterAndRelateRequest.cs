/*
 * Adds UserId and Token fields to everything RegisterRequest carries.
 */
namespace Zensatec.Entity.ServiceEntity
{
	public class RegisterAndRelateRequest : RegisterRequest
	{
		public int UserId { get; set; }

		public int Token { get; set; }
	}
}
