/*
 * Maps the namespaced LoginResult XML. It carries credentials (Token, UserId, AccessToken,
 * JwtToken), the RegisterRequired and NeedLogin flags, and profile fields such as ScreenName,
 * ProfileImage and QrCode.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
	[XmlRoot(ElementName = "LoginResult", Namespace = "http://schemas.datacontract.org/2004/07/CornService.Models")]
	public class LoginResponse
	{
		public int Token { get; set; }

		public int UserId { get; set; }

		public bool RegisterRequired { get; set; }

		public string UserType { get; set; }

		public string ExternalId { get; set; }

		public string AccessToken { get; set; }

		public bool NeedLogin { get; set; }


		public string ScreenName { get; set; }

		public string ProfileImage { get; set; }

		public string QrCode { get; set; }

        public string JwtToken { get; set; }
    }
}
