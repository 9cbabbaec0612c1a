/*
 * Checks, normalizes and expands address/prefix text for IPv4 and IPv6, and tests whether a string
 * is IPv4. IsValidCidr and ConvertToCidr both cap the prefix at 32 bits for IPv4 and at 128
 * otherwise. GetIpRange does no checks of its own, so callers should pass text that IsValidCidr
 * accepts. GetIpRange and ConvertToCidr build the same per-byte mask, and the methods share no
 * state.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Zensatec.Download;

/// <summary>
/// CIDR助手类
/// </summary>
public static class CidrHelper
{
    /// <summary>
    /// 判断CIDR是否有效
    /// </summary>
    /// <param name="cidr"></param>
    /// <returns></returns>
    public static bool IsValidCidr(string cidr)
    {
        if (string.IsNullOrWhiteSpace(cidr))
        {
            return false;
        }

        // 检查格式是否为 "IP/PrefixLength"
        var parts = cidr.Split('/');
        if (parts.Length != 2)
        {
            return false;
        }

        // 尝试解析IP地址
        if (!IPAddress.TryParse(parts[0], out IPAddress ip))
        {
            return false;
        }

        // 尝试解析前缀长度
        if (!int.TryParse(parts[1], out int prefixLength))
        {
            return false;
        }

        // 检查前缀长度是否在合理范围内
        int maxPrefixLength = ip.AddressFamily == AddressFamily.InterNetwork ? 32 : 128;
        if (prefixLength < 0 || prefixLength > maxPrefixLength)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 获取一个IP段的最低和最高IP地址
    /// </summary>
    /// <param name="cidr"></param>
    /// <param name="startIp"></param>
    /// <param name="endIp"></param>
    public static void GetIpRange(string cidr, out string startIp, out string endIp)
    {
        // 分割CIDR地址和前缀长度
        var parts = cidr.Split('/');
        // Malformed text throws here, for a missing slash, a bad address or a bad number, instead
        // of returning false.
        IPAddress ip = IPAddress.Parse(parts[0]);
        int prefixLength = int.Parse(parts[1]);

        // 计算网络地址
        byte[] ipBytes = ip.GetAddressBytes();
        int totalBytes = ipBytes.Length;
        byte[] mask = new byte[totalBytes];
        for (int i = 0; i < mask.Length; i++)
        {
            // Each mask byte takes the prefix bits still left for it, clamped to 0..8, and the
            // shifted int is cut to its low byte. For prefix 20 the four bytes get 8, 8, 4 and 0
            // bits, giving 255, 255, 240 and 0, because 0xFF00 becomes 0.
            int bitsInByte = Math.Max(0, Math.Min(8, prefixLength - (i * 8)));
            mask[i] = (byte)(0xFF << (8 - bitsInByte));
        }

        byte[] networkBytes = new byte[totalBytes];
        byte[] broadcastBytes = new byte[totalBytes];
        for (int i = 0; i < totalBytes; i++)
        {
            networkBytes[i] = (byte)(ipBytes[i] & mask[i]);     // 网络地址
            broadcastBytes[i] = (byte)(ipBytes[i] | ~mask[i]);  // 广播地址
        }

        // 设置输出
        startIp = new IPAddress(networkBytes).ToString();
        endIp = new IPAddress(broadcastBytes).ToString();
    }

    /// <summary>
    /// 将IP地址+UI下拉框的后缀转成CIDR格式
    /// </summary>
    /// <param name="ip"></param>
    /// <param name="suffix"></param>
    /// <returns></returns>
    public static string ConvertToCidr(string ip, string suffix)
    {
        if (string.IsNullOrWhiteSpace(ip) || string.IsNullOrWhiteSpace(suffix))
        {
            throw new ArgumentException("IP地址和后缀不能为空。");
        }

        if (!IPAddress.TryParse(ip, out _))
        {
            throw new ArgumentException("无效的IP地址。");
        }

        // The suffix arrives with its leading slash, as in "/24", and the rest must parse as an
        // integer.
        if (!suffix.StartsWith("/"))
        {
            throw new ArgumentException("无效的后缀格式。后缀应以 '/' 开头。");
        }

        if (!int.TryParse(suffix.Substring(1), out int prefixLength))
        {
            throw new ArgumentException("无效的后缀格式。");
        }

        var ipAddress = IPAddress.Parse(ip);
        var maxPrefixLength = ipAddress.AddressFamily == AddressFamily.InterNetwork ? 32 : 128;

        if (prefixLength < 0 || prefixLength > maxPrefixLength)
        {
            throw new ArgumentException("无效的前缀长度。");
        }

        var ipBytes = ipAddress.GetAddressBytes();
        var mask = new byte[ipBytes.Length];

        for (var i = 0; i < mask.Length; i++)
        {
            var bitsInByte = Math.Max(0, Math.Min(8, prefixLength - (i * 8)));
            mask[i] = (byte)(0xFF << (8 - bitsInByte));
        }

        var networkBytes = new byte[ipBytes.Length];
        for (var i = 0; i < ipBytes.Length; i++)
        {
            networkBytes[i] = (byte)(ipBytes[i] & mask[i]);
        }

        var networkAddress = new IPAddress(networkBytes);
        return $"{networkAddress}/{prefixLength}";
    }

    /// <summary>
    /// 判断IP格式是否为IPv4
    /// </summary>
    /// <param name="ip"></param>
    /// <returns></returns>
    public static bool IsIpv4(string ip)
    {
        if (string.IsNullOrWhiteSpace(ip))
        {
            return false;
        }
            

        // IPv6 text parses but is rejected by the family check.
        return IPAddress.TryParse(ip, out var address) && address.AddressFamily == AddressFamily.InterNetwork;
    }
}
