// Stands in for MonoTorrent.Client.FastResume: the info hash and the bytes each file had on disk.
using System.Linq;
using MonoTorrent.BEncoding;

namespace MonoTorrent.Client
{
    public class FastResume
    {
        internal FastResume(InfoHash infoHash, long[] fileBytes)
        {
            InfoHash = infoHash;
            FileBytes = fileBytes;
        }

        public FastResume(BEncodedDictionary dictionary)
        {
            InfoHash = new InfoHash(((BEncodedString)dictionary["infohash"]).Bytes);
            FileBytes = ((BEncodedList)dictionary["files"]).Items.Select(item => ((BEncodedNumber)item).Number).ToArray();
        }

        public InfoHash InfoHash { get; }

        public long[] FileBytes { get; }

        public BEncodedDictionary Encode()
        {
            var files = new BEncodedList();
            files.Items.AddRange(FileBytes.Select(bytes => new BEncodedNumber(bytes)));
            var dictionary = new BEncodedDictionary();
            dictionary.Add("infohash", new BEncodedString(InfoHash.Span.ToArray()));
            dictionary.Add("files", files);
            return dictionary;
        }
    }
}
