/*
 * Order history response. Each order carries its order and end times, days added, title and
 * description, and an amount kept as a string next to its currency.
 */
using System;

namespace Zensatec.Entity.Model;

public class OrderHistoryResponse : ResponseBase
{
    public OrderHistoryItem[] orderList { get; set; }
}

public class OrderHistoryItem
{
    public string orderId { get; set; }
    public DateTime orderTime { get; set; }
    public int addDays { get; set; }
    public DateTime toTime { get; set; }
    public string title { get; set; }
    public string description { get; set; }
    public string totalAmount { get; set; }
    public string currency { get; set; }
}
