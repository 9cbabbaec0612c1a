/*
 * Builds a peer's allowed-fast piece set from its address and the torrent's v1 info hash. The
 * address is masked to its first three bytes and joined with the hash, and the result is SHA-1
 * hashed over and over. Each 4-byte big-endian word of a digest, taken modulo the piece count,
 * becomes one piece index. It stops once ten indices are collected, and returns an empty set when
 * there is no v1 hash.
 */
using System;
using System.Buffers.Binary;
using System.Security.Cryptography;

namespace MonoTorrent.Client
{
    static class AllowedFastAlgorithm
    {
        static readonly int AllowedFastPieceCount = 10;

        internal static ReadOnlyMemory<int> Calculate (SHA1 hasher, ReadOnlySpan<byte> addressBytes, InfoHashes infohashes, uint numberOfPieces)
            => Calculate (hasher, addressBytes, infohashes, AllowedFastPieceCount, numberOfPieces);

        static ReadOnlyMemory<int> Calculate (SHA1 hasher, ReadOnlySpan<byte> addressBytes, InfoHashes infohashes, int count, uint numberOfPieces)
        {
            var infoHash = infohashes.V1;
            if (infoHash == null)
                return Array.Empty<int> ();

            // 4 bytes of masked address followed by the 20-byte SHA-1 info hash.
            Span<byte> span = stackalloc byte[24];
            var result = new Memory<int> (new int [count]);

            // Calculate the allowed fast set
            var ip = BinaryPrimitives.ReadInt32BigEndian (addressBytes);
            // Clears the last address byte, so 0x0A0B0C0D becomes 0x0A0B0C00.
            var x = 0xFFFFFF00L;
            var y = (int) (x & ip);
            BinaryPrimitives.TryWriteInt32BigEndian (span.Slice (0, 4), y);
            infoHash.Span.CopyTo (span.Slice (4));
            int resultCount = 0;
            while (true) {
                var digest = hasher.ComputeHash (span.ToArray ());
                digest.CopyTo (span);
                var written = digest.Length;
                // After the first round the buffer shrinks to the 20-byte digest, so each later
                // hash covers only the previous digest.
                span = span.Slice (0, written);
                // Five words per 20-byte digest, so ten indices need two hashing rounds.
                for (int i = 0; i < 20; i += 4) {
                    var originalValue = BinaryPrimitives.ReadUInt32BigEndian (span.Slice (i, 4));
                    var modulus = originalValue % numberOfPieces;

                    // Can only be true when numberOfPieces exceeds int.MaxValue; the indices
                    // filled so far are returned.
                    if (modulus > int.MaxValue)
                        return result;

                    result.Span[resultCount++] = (int) modulus;
                    if (count == resultCount)
                        return result;
                }
            }
        }
    }
}
