/*
 * Request asking for a user's id by email, checked through data-annotation attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace Zensatec.Entity.Model;

public class FindMyIdRequestV2
{
    [Required]
    public string appId { get; set; }

    [Required]
    public string email { get; set; }

    [Range(1, long.MaxValue)]
    public long unixTimestamp { get; set; }

    /// <summary>
    /// Exactly 32 hex digits, upper or lower case.
    /// </summary>
    [Required]
    [RegularExpression("^[0-9a-fA-F]{32}$")]
    public string hash { get; set; }
}
