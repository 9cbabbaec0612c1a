/*
 * Password login payload. On validation, userName and appId are capped at 20 characters and
 * password at 50, the timestamp must be at least 1, and the hash must be exactly 32 hex digits.
 */
using System.ComponentModel.DataAnnotations;

namespace Zensatec.Entity.Model;

public class LoginRequest
{
    [Required]
    [StringLength(20)]
    public string userName { get; set; }

    [Required]
    [StringLength(50)]
    public string password { get; set; }

    [Required]
    [StringLength(20)]
    public string appId { get; set; }

    [Range(1, long.MaxValue)]
    public long unixTimestamp { get; set; }

    //md5(appSecret + unixTimestamp + appId)
    [Required]
    [RegularExpression("^[0-9a-fA-F]{32}$")]
    public string hash { get; set; }
}
