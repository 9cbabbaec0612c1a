// Stands in for MonoTorrent.InfoHash and InfoHashes: the 20-byte SHA-1 of a torrent's info dictionary.
using System;
using System.Linq;

namespace MonoTorrent
{
    /// <summary>
    /// Unlike MonoTorrent's InfoHash, this stub does not override Equals or GetHashCode, so two
    /// instances holding the same bytes do not compare equal.
    /// </summary>
    public class InfoHash
    {
        private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        private readonly byte[] m_hash;

        public InfoHash(byte[] hash)
        {
            // Only 20 bytes pass here, while MonoTorrent's InfoHash also takes 32-byte v2 hashes.
            if (hash == null || hash.Length != 20)
            {
                throw new ArgumentException("An info hash has 20 bytes");
            }

            m_hash = hash;
        }

        public ReadOnlySpan<byte> Span => m_hash;

        public string ToHex() => string.Concat(m_hash.Select(b => b.ToString("X2")));

        public static InfoHash FromHex(string hex)
        {
            if (hex.Length != 40)
            {
                throw new FormatException("A hex info hash has 40 characters");
            }

            return new InfoHash(Enumerable.Range(0, 20).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray());
        }

        public static InfoHash FromBase32(string base32)
        {
            if (base32.Length != 32)
            {
                throw new FormatException("A base32 info hash has 32 characters");
            }

            var hash = new byte[20];
            var bits = 0L;
            var bitCount = 0;
            var index = 0;
            foreach (var c in base32.ToUpperInvariant())
            {
                var value = Base32Alphabet.IndexOf(c);
                if (value < 0)
                {
                    throw new FormatException("Not a base32 character: " + c);
                }

                bits = (bits << 5) | (uint)value;
                bitCount += 5;
                if (bitCount >= 8)
                {
                    bitCount -= 8;
                    hash[index++] = (byte)(bits >> bitCount);
                }
            }

            return new InfoHash(hash);
        }
    }

    public class InfoHashes
    {
        public InfoHashes(InfoHash v1)
        {
            V1 = v1;
        }

        public InfoHash V1 { get; }
    }
}
