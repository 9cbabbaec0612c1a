using LiteDB;

namespace Zensatec.Cache.LiteEntity
{
    /// <summary>
    /// Remote file in the "remotefiles" collection, keyed by path.
    /// </summary>
    public class RemoteFileLiteEntity
    {
        public const string CollectionName = "remotefiles";

        public ObjectId Id { get; set; }

        public string Path { get; set; }

        public string Name { get; set; }

        public string Hash { get; set; }

        public long Size { get; set; }
    }
}
