/*
 * Enumerates anime categories, each with a Chinese display label set through DescriptionAttribute.
 * The numeric values are explicit and not contiguous, so numbers that are stored or sent stay
 * fixed when members are added.
 */
using System.ComponentModel;

namespace Zensatec.Entity.Model
{
    public enum AnimeType
    {
        [Description("全部")] all = 0,

        [Description("TV动画")] tvseries = 1,

        [Description("TV特别放送")] tvspecial = 2,

        [Description("OVA")] ova = 3,

        [Description("剧场版")] movie = 4,

        [Description("音乐MV")] musicvideo = 5,

        [Description("网络放送")] web = 6,

        [Description("其他")] other = 7,

        /// <summary>
        /// Values skip 8 and 9 and later jump by tens and hundreds, so code that casts integers to
        /// this enum must not assume a contiguous range.
        /// </summary>
        [Description("日本电影")] jpmovie = 10,

        [Description("日本电视剧")] jpdrama = 20,

        [Description("未知分类")] unknown = 99,

        [Description("TMDB电视剧")] tmdbtv = 100,

        [Description("TMDB电影")] tmdbmovie = 200,
    }
}
