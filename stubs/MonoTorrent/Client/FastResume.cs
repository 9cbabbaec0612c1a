// Stands in for MonoTorrent.Client.FastResume: the info hash and which pieces were verified.
using System.Linq;
using MonoTorrent.BEncoding;

namespace MonoTorrent.Client
{
    public class FastResume
    {
        internal FastResume(InfoHash infoHash, bool[] bitfield)
        {
            InfoHash = infoHash;
            Bitfield = bitfield;
        }

        public FastResume(BEncodedDictionary dictionary)
        {
            InfoHash = new InfoHash(((BEncodedString)dictionary["infohash"]).Bytes);
            // This stub stores one byte per piece, whereas MonoTorrent packs the bitfield into
            // bits, so the two encodings do not read each other.
            Bitfield = ((BEncodedString)dictionary["bitfield"]).Bytes.Select(b => b == 1).ToArray();
        }

        public InfoHash InfoHash { get; }

        internal bool[] Bitfield { get; }

        public BEncodedDictionary Encode()
        {
            var dictionary = new BEncodedDictionary();
            dictionary.Add("infohash", new BEncodedString(InfoHash.Span.ToArray()));
            dictionary.Add("bitfield", new BEncodedString(Bitfield.Select(verified => verified ? (byte)1 : (byte)0).ToArray()));
            return dictionary;
        }
    }
}
