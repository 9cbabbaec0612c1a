using System;

namespace Zensatec.Entity.Model;

/// <summary>
/// 查询用量返回
/// </summary>
public class TranslateServiceUsageResponse : ResponseBase
{
    /// <summary>
    /// 当前计费周期
    /// </summary>
    public string currentPeriod { get; set; }

    /// <summary>
    /// 当前服务计费周期开始时间
    /// </summary>
    public DateTime currentPeriodStart { get; set; }

    /// <summary>
    /// 当前服务计费周期结束时间
    /// </summary>
    public DateTime currentPeriodEnd { get; set; }

    /// <summary>
    /// 各服务的用量
    /// </summary>
    public TranslateServiceUsageItem[] services { get; set; }
}

/// <summary>
/// total should equal usage plus remain for the current period.
/// </summary>
public class TranslateServiceUsageItem
{
    /// <summary>
    /// 服务Id
    /// </summary>
    public int id { get; set; }

    /// <summary>
    /// 服务名称
    /// </summary>
    public string name { get; set; }

    /// <summary>
    /// 本周期用量
    /// </summary>
    public int usage { get; set; }

    /// <summary>
    /// 本周期剩余
    /// </summary>
    public int remain { get; set; }

    /// <summary>
    /// 本周期总计
    /// </summary>
    public int total { get; set; }
}
