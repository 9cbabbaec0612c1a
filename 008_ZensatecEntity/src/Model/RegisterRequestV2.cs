/*
 * Registration payload in which appId, userName, password, email and screenName are all Required
 * but have no length or format checks. The timestamp must be at least 1 and the hash exactly 32
 * hex digits.
 */
using System.ComponentModel.DataAnnotations;

namespace Zensatec.Entity.Model;

public class RegisterRequestV2
{
    [Required]
    public string appId { get; set; }

    [Required]
    public string userName { get; set; }

    [Required]
    public string password { get; set; }

    [Required]
    public string email { get; set; }
    
    [Required]
    public string screenName { get; set; }

    [Range(1, long.MaxValue)]
    public long unixTimestamp { get; set; }

    //md5(appSecret + unixTimestamp + appId)
    [Required]
    [RegularExpression("^[0-9a-fA-F]{32}$")]
    public string hash { get; set; }
}
