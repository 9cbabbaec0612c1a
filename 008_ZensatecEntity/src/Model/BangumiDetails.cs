using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Zensatec.Entity.Model;

public class BangumiDetails: BangumiIntro
{
    /// <summary>
    /// Serialised as the enum member name rather than its number, so renaming an AnimeType member
    /// changes the wire format.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public AnimeType type { get; set; }

    public string typeDescription { get; set; }

    /// <summary>
    /// 别名
    /// </summary>
    public BangumiTitle[] titles { get; set; }

    /// <summary>
    /// 所有季度数据
    /// </summary>
    public BangumiEpisodeSeason[] seasons { get; set; }

    /// <summary>
    /// 全部集
    /// </summary>
    public BangumiEpisode[] episodes { get; set; }

    /// <summary>
    /// Both summary and intro are plain strings; the shown code gives no rule on which one a client
    /// shows.
    /// </summary>
    public string summary { get; set; }

    public string intro { get; set; }

    /// <summary>
    /// 简介底部元数据
    /// </summary>
    public string[] metadata { get; set; }
    
    public string bangumiUrl { get; set; }

    /// <summary>
    /// Name kept as it stands; it is a plain link string like bangumiUrl.
    /// </summary>
    public string loushaoUrl { get; set; }

    /// <summary>
    /// 用户评分 0-10
    /// </summary>
    public int userRating { get; set; }

    /// <summary>
    /// 追番状态
    /// </summary>
    public FavoriteStatus? favoriteStatus { get; set; }

    /// <summary>
    /// 短评
    /// </summary>
    public string comment { get; set; }

    /// <summary>
    /// 详细评分
    /// </summary>
    public Dictionary<string, decimal> ratingDetails { get; set; }

    /// <summary>
    /// 相关番剧
    /// </summary>
    public BangumiIntro[] relateds { get; set; }

    /// <summary>
    /// 相似番剧
    /// </summary>
    public BangumiIntro[] similars { get; set; }

    /// <summary>
    /// 标签
    /// </summary>
    public BangumiTag[] tags { get; set; }

    /// <summary>
    /// 在线数据库
    /// </summary>
    public BangumiOnlineDatabase[] onlineDatabases { get; set; }

    /// <summary>
    /// 预告片
    /// </summary>
    public BangumiTrailer[] trailers { get; set; }
}

/// <summary>
/// 别名数据
/// </summary>
public class BangumiTitle
{
    /// <summary>
    /// 语言
    /// </summary>
    public string language { get; set; }

    /// <summary>
    /// 标题
    /// </summary>
    public string title { get; set; }
}

/// <summary>
/// 剧集数据
/// </summary>
public class BangumiEpisode
{
    /// <summary>
    /// 归属季度ID
    /// </summary>
    public string seasonId { get; set; }

    /// <summary>
    /// 剧集Id
    /// </summary>
    public long episodeId { get; set; }

    /// <summary>
    /// 剧集标题
    /// </summary>
    public string episodeTitle { get; set; }

    /// <summary>
    /// 剧集数字
    /// </summary>
    public string episodeNumber { get; set; }

    /// <summary>
    /// 最近一次观看时间
    /// </summary>
    public DateTime? lastWatched { get; set; }

    /// <summary>
    /// 首映时间
    /// </summary>
    public DateTime? airDate { get; set; }
}

/// <summary>
/// count is an int with no bound given here.
/// </summary>
public class BangumiTag
{
    public int id { get; set; }
    public string name { get; set; }
    public int count { get; set; }
}

/// <summary>
/// One external database link per entry.
/// </summary>
public class BangumiOnlineDatabase
{
    public string name { get; set; }
    public string url { get; set; }
}

/// <summary>
/// 季度信息
/// </summary>
public class BangumiEpisodeSeason
{
    /// <summary>
    /// 序列号
    /// </summary>
    public string id { get; set; }

    /// <summary>
    /// 首映时间
    /// </summary>
    public DateTime? airDate { get; set; }

    /// <summary>
    /// 季度名称
    /// </summary>
    public string name { get; set; }

    /// <summary>
    /// 季度包含的剧集数
    /// </summary>
    public int episodeCount { get; set; }

    /// <summary>
    /// 季度简介
    /// </summary>
    public string summary { get; set; }
}

/// <summary>
/// date is non-nullable, so a missing value deserialises to DateTime.MinValue.
/// </summary>
public class BangumiTrailer
{
    public int id { get; set; }
    public string url { get; set; }
    public string title { get; set; }
    public string imageUrl { get; set; }
    public DateTime date { get; set; }
}
