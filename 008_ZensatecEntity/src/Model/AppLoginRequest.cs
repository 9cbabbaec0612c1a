/*
 * Login payload for a third-party account, given by source, user id and access token. On
 * validation, appId is capped at 20 characters, the timestamp must be at least 1, and the hash
 * must be exactly 32 hex digits in either case.
 */
using System.ComponentModel.DataAnnotations;

namespace Zensatec.Entity.Model;

public class AppLoginRequest
{
    public ThirdPartySource source { get; set; }
    
    [Required]
    public string userId { get; set; }
    
    [Required]
    public string accessToken { get; set; }
    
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
