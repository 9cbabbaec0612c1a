/*
 * Redeem history response. Each entry records when a promo code was used, the days added, the
 * resulting end time and a description.
 */
using System;

namespace Zensatec.Entity.Model;

public class RedeemHistoryResponse : ResponseBase
{
    public RedeemHistoryItem[] redeemList { get; set; }
}

public class RedeemHistoryItem
{
    public DateTime redeemTime { get; set; }
    public string promoCode { get; set; }
    public int addDays { get; set; }
    public DateTime toTime { get; set; }
    public string description { get; set; }
}
