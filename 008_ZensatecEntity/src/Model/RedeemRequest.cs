/*
 * Promo code request; validation requires a non-empty code of at most 20 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Zensatec.Entity.Model;

public class RedeemRequest
{
    [Required]
    [MaxLength(20)]
    public string promoCode { get; set; }
}
