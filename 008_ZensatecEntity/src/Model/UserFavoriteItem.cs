/*
 * Describes one favorited anime as serialized by Newtonsoft.Json, where type is written as its
 * enum name, such as tvseries, rather than its number. The air, watch and start dates are nullable
 * and can be absent, while lastFavoriteTime is non-nullable and always holds a value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Zensatec.Entity.Model
{
    public class UserFavoriteItem
    {
        public int animeId { get; set; }

        public string? animeTitle { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public AnimeType type { get; set; }

        public DateTime lastFavoriteTime { get; set; }

        public DateTime? lastAirDate { get; set; }

        public DateTime? lastWatchTime { get; set; }

        public string? imageUrl { get; set; }

        public int episodeTotal { get; set; }

        public int episodeWatched { get; set; }

        public DateTime? startDate { get; set; }

        public bool isOnAir { get; set; }

        public FavoriteStatus favoriteStatus { get; set; }

        public int userRating { get; set; }

        /// <summary>
        /// The rating is a decimal while userRating is an int, so the two values differ in
        /// precision.
        /// </summary>
        public decimal rating { get; set; }
    }
}
