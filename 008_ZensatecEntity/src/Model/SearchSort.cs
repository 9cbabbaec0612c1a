/*
 * Sort options for search, each with a Chinese display label. The values are implicit, so Default
 * is 0 and reordering the members changes their numbers.
 */
using System.ComponentModel;

namespace Zensatec.Entity.Model
{
    public enum SearchSort
    {
        [Description("默认排序")]
        Default,

        [Description("名称")]
        NameAsc,

        [Description("名称（倒序）")]
        NameDesc,

        [Description("上映时间（由旧到新）")]
        StartDateAsc,

        [Description("上映时间（由新到旧）")]
        StartDateDesc,

        [Description("评分（由低到高）")]
        RateAsc,

        [Description("评分（由高到低）")]
        RateDesc,
    }
}
