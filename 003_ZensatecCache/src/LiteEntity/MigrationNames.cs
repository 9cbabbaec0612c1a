/*
 * Migration keys whose values equal their names through nameof; for example, SendComment is
 * "SendComment", as passed to the migration status calls.
 */
namespace Zensatec.Cache.LiteEntity
{
    public static class MigrationNames
    {
        public const string PlayList = nameof(PlayList);
        public const string SendComment = nameof(SendComment);
        public const string RecentPlay = nameof(RecentPlay);
        public const string Match = nameof(Match);
        public const string Related = nameof(Related);
        public const string LibraryFile = nameof(LibraryFile);
    }
}
