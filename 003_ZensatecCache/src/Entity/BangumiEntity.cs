/*
 * Row of the SQLite table Bangumi. Id is the primary key, so the table holds at most one row per
 * Id.
 */
using SQLite;

namespace Zensatec.Cache.Entity
{
    [Table("Bangumi")]
    public class BangumiEntity
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Title { get; set; }

        public int Type { get; set; }

        public string ImageUrl { get; set; }

        public int UserRating { get; set; }

        public decimal Rating { get; set; }
    }
}
