/*
 * Parses one rule, either a bare address or address/prefix, and tests whether an address falls
 * inside it. The constructor fixes the network address, the prefix length and whether the rule is
 * a single address. IsIpInRange compares whole prefix bytes, then the leftover bits of the next
 * byte. The original text is kept for Equals and ToString.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Zensatec.Download;

/// <summary>
/// 实现CIDR规则
/// </summary>
public class CidrRule
{
    private readonly string _cidrOrIp;
    private readonly IPAddress _network;
    private readonly int _prefixLength;
    private readonly bool _isSingleIp;

    /// <summary>
    /// 实现CIDR规则
    /// </summary>
    public CidrRule(string cidrOrIp)
    {
        _cidrOrIp = cidrOrIp;
        if (cidrOrIp.Contains("/"))
        {
            // CIDR notation
            var parts = cidrOrIp.Split('/');
            if (parts.Length != 2)
            {
                throw new ArgumentException("Invalid CIDR notation");
            }

            _network = IPAddress.Parse(parts[0]);
            // The prefix must lie between 0 and the address width, so IsIpInRange stays within the
            // address bytes and b and r are never negative.
            _prefixLength = int.Parse(parts[1]);
            if (_prefixLength < 0 || _prefixLength > _network.GetAddressBytes().Length * 8)
            {
                throw new ArgumentException("Invalid CIDR notation");
            }
            _isSingleIp = false;
        }
        else
        {
            // Single IP address
            _network = IPAddress.Parse(cidrOrIp);
            // A bare address gets the full width as its prefix, but matching for it goes through
            // the exact-equality branch instead.
            _prefixLength = _network.GetAddressBytes().Length * 8;
            _isSingleIp = true;
        }
    }

    /// <summary>
    /// 检查IP是否在规则中
    /// </summary>
    /// <param name="ipAddress">需要检查的IP</param>
    public bool IsIpInRange(IPAddress ipAddress)
    {
        if (_isSingleIp)
        {
            return ipAddress.Equals(_network);
        }

        byte[] addressBytes = ipAddress.GetAddressBytes();
        byte[] networkBytes = _network.GetAddressBytes();

        // An IPv4 address never matches an IPv6 rule, or the reverse, since the byte counts
        // differ.
        if (addressBytes.Length != networkBytes.Length)
        {
            return false;
        }

        // For prefix 20, b = 2 whole bytes must match, and r = 4 bits of byte 2 are compared under
        // mask 0xF0. Prefix 0 gives b = 0 and r = 0, so every address of the same family matches.
        int b = _prefixLength / 8;
        int r = _prefixLength % 8;

        for (int i = 0; i < b; i++)
        {
            if (addressBytes[i] != networkBytes[i])
            {
                return false;
            }
        }

        // Byte b is read only when r is nonzero, which for /32 (b = 4, r = 0) avoids reading a
        // fifth byte.
        if (r > 0)
        {
            int mask = 0xff << (8 - r);
            if ((addressBytes[b] & mask) != (networkBytes[b] & mask))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 是否跟字符串规则一致
    /// </summary>
    /// <param name="cidrOrIp"></param>
    /// <returns></returns>
    public bool Equals(string cidrOrIp)
    {
        return _cidrOrIp == cidrOrIp;
    }

    /// <summary>
    /// 转成字符串
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return _cidrOrIp;
    }
}
