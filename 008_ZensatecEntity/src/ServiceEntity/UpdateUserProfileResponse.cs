/*
 * Reports the screen name and password update outcomes separately, plus an error message.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
    public class UpdateUserProfileResponse
    {
        public bool UpdateScreenNameSuccess { get; set; }
        public bool UpdatePasswordSuccess { get; set; }
        public string ErrorMessage { get; set; }
    }
}
