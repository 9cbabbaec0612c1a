/*
 * Holds a list of CidrRule entries and reports an address as banned when any rule covers it. Rules
 * come from the constructors or the Add methods and are kept in insertion order. IsIpBanned walks
 * them in that order and stops at the first match.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Zensatec.Download;

/// <summary>
/// 类似E-MULE的IP封禁规则，支持多种CIDR格式规则。
/// </summary>
public class CidrMultiFilter
{
    private readonly List<CidrRule> _cidrRules = new();


    /// <summary>
    /// 类似E-MULE的IP封禁规则，支持多种CIDR格式规则
    /// </summary>
    public CidrMultiFilter()
    {

    }

    /// <summary>
    /// 类似E-MULE的IP封禁规则，支持多种CIDR格式规则
    /// </summary>
    public CidrMultiFilter(string cidr)
    {
        AddCidrRule(cidr);
    }

    /// <summary>
    /// 类似E-MULE的IP封禁规则，支持多种CIDR格式规则
    /// </summary>
    public CidrMultiFilter(IEnumerable<string> cidrs)
    {
        AddCidrRules(cidrs);
    }

    /// <summary>
    /// 类似E-MULE的IP封禁规则，支持多种CIDR格式规则
    /// </summary>
    /// <param name="cidr">CIDR格式规则。如：：0.0.0.0、0.0.0.0/0</param>
    /// <returns></returns>
    public void AddCidrRule(string cidr)
    {
        if (_cidrRules.Any(x => x.Equals(cidr)))
        {
            return;
        }

        _cidrRules.Add(new CidrRule(cidr));
    }

    /// <summary>
    /// 类似E-MULE的IP封禁规则，支持多种CIDR格式规则
    /// </summary>
    /// <param name="cidrs">CIDR格式规则。如：：0.0.0.0、0.0.0.0/0</param>
    /// <returns></returns>
    public void AddCidrRules(IEnumerable<string> cidrs)
    {
        foreach (var cidr in cidrs)
        {
            // Entries here skip the text comparison, so repeats are stored. An entry that CidrRule
            // rejects throws and leaves the earlier entries in place.
            _cidrRules.Add(new CidrRule(cidr));
        }
    }

    /// <summary>
    /// 判断IP是否已被封禁（在规则中）
    /// </summary>
    /// <param name="ip">需要检测的IP</param>
    /// <returns></returns>
    public bool IsIpBanned(string ip)
    {
        // 没有规则就都不是封禁的IP
        if (_cidrRules.Count == 0)
        {
            // With no rules the address is never parsed, so even malformed text returns false.
            return false;
        }

        IPAddress ipAddress = IPAddress.Parse(ip);
        foreach (CidrRule cidrRule in _cidrRules)
        {
            if (cidrRule.IsIpInRange(ipAddress))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 获取当前被封禁的规则
    /// </summary>
    public List<string> GetCidrRules()
    {
        return _cidrRules.Select(x=>x.ToString()).ToList();
    }
}
