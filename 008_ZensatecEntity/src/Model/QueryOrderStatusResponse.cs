/*
 * Order status response giving the order id, a paid flag and an optional expiry time.
 */
using System;

namespace Zensatec.Entity.Model;

public class QueryOrderStatusResponse : ResponseBase
{
    public string orderId { get; set; }
    public bool isPaid { get; set; }
    /// <summary>
    /// 订阅到期时间
    /// </summary>
    public DateTime? memberExpireTime { get; set; }
}
