/*
 * Decrypts text made of '|'-separated segments. Each segment is passed separately to
 * KeyCombiner.dRx3n2oRX3 with the same embedded PEM public key. The results are then joined in
 * their original order with no separator.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Text;
using PQWIZHTIG9EVv73srjo;

namespace KeyedTextDecoding
{
    internal static class PipeSeparatedDecoder
    {
        public static string Decrypt(object text)
        {
            string publicKey = ("-----BEGIN PUBLIC KEY-----\n" +
                "MIIBpzCCARwGByqGSM49AgEwggEPAoGBAP1/U4EddRIpUt9KnC7s5Of2EbdSPO9E\n" +
                "AMMeP4C2USZpRV1AIlH7WT2NWPq/xfW6MPbLm1Vs14E7gB00b/JmYLdrmVClpJ+f\n" +
                "6AR7ECLCT7up1/63xhv4O1fnxqimFQ8E+4P208UewwI1VBNaFpEy9nXzrith1yrv\n" +
                "8iIDGZ3RSAHHAhUAl2BQjxUjC8yykrmCouuEC/BYHPUCgYEA9+GghdabPd7LvKtc\n" +
                "NrhXuXmUr7v6OuqC+VdMCz0HgmdRWVeOutRZT+ZxBxCBgLRJFnEj6EwoFhO3zwkk\n" +
                "jMdm7bTl1jZDhJGW+V3PpAzRhT7cI0t4+oZjjTDOH/u+aRj86dZGXJHb+QdHpEFt\n" +
                "F760R54N4xhePGBmfUpar4IA+Ao=\n" +
                "-----END PUBLIC KEY-----");
            StringBuilder sb = new StringBuilder();

            // The string cast throws on non-string input; empty segments, such as those produced
            // by adjacent pipes, are still passed to the decrypt call.
            List<string> parts = ((string)text).Split('|').Select(s => (string)KeyCombiner.dRx3n2oRX3(s, publicKey)).ToList();
                parts.ForEach(s => sb.Append(s));

            // A text with no '|' gives one segment, so only one call is made.
            return sb.ToString();
        }
    }
}
