/*
 * Profile change request carrying user id, token and timestamp alongside the new screen name and
 * the old and new passwords.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.ServiceEntity
{
    public class UpdateUserProfileRequest
    {
        public int UserId { get; set; }
        public int Token { get; set; }
        public string ScreenName { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public long Timestamp { get; set; }
    }
}
