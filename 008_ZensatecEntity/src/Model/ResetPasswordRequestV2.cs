/*
 * Password reset payload. Validation needs appId and email present, a userName of 5 to 20
 * characters, a timestamp of at least 1 and a 32-digit hex hash.
 */
using System.ComponentModel.DataAnnotations;

namespace Zensatec.Entity.Model;

public class ResetPasswordRequestV2
{
    [Required]
    public string appId { get; set; }

    [Required]
    [StringLength(20,MinimumLength = 5)]
    public string userName { get; set; }

    [Required]
    public string email { get; set; }

    [Range(1, long.MaxValue)]
    public long unixTimestamp { get; set; }

    //md5(appSecret + unixTimestamp + appId)
    [Required]
    [RegularExpression("^[0-9a-fA-F]{32}$")]
    public string hash { get; set; }
}
