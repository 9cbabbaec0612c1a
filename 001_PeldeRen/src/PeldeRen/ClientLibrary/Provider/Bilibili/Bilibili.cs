/*
 * Describes the JSON shape of a Bilibili search response for Newtonsoft.Json. FromJson hands the
 * text and the shared Converter.Settings to JsonConvert, which builds a BilibiliSearchResult. It
 * fills the nested Cost, Sengine, PageCaches, Pageinfo, Result and TopTlist objects by matching
 * each JsonProperty key. Properties typed object take any JSON value unchanged. Nothing here
 * checks the parsed values.
 */
using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    /// <summary>
    /// Bilibili的结果
    /// https://app.bilibili.com/x/search?duration=0&from_source=search_param&keyword=%E7%81%AB%E5%BD%B1%E5%BF%8D%E8%80%85&platform=android&pn=1&ps=20&search_type=media_bangumi&jsonp=jsonp
    /// </summary>
    public class BilibiliSearchResult
    {
        [JsonProperty("numResults")]
        public long NumResults { get; set; }

        [JsonProperty("egg_hit")]
        public long EggHit { get; set; }

        [JsonProperty("cost")]
        public Cost Cost { get; set; }

        [JsonProperty("code")]
        public long Code { get; set; }

        /// <summary>
        /// Typed object so any JSON type is accepted: Json.NET stores a JObject or JArray for
        /// containers and a plain primitive for scalars, so readers must inspect the runtime type.
        /// </summary>
        [JsonProperty("cost_time")]
        public object CostTime { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }

        /// <summary>
        /// 经验列表 使用poco存储其他信息
        /// </summary>
        [JsonProperty("exp_list")]
        public object ExpList { get; set; }

        /// <summary>
        /// NumPages, Pagesize and Page describe paging of the result, alongside Total below.
        /// </summary>
        [JsonProperty("numPages")]
        public long NumPages { get; set; }

        [JsonProperty("pagesize")]
        public long Pagesize { get; set; }

        /// <summary>
        /// Nested object with string Count and Usage fields.
        /// </summary>
        [JsonProperty("sengine")]
        public Sengine Sengine { get; set; }

        //Warning: property name doing special rule
        [JsonProperty("page caches")]
        public PageCaches PageCaches { get; set; }

        [JsonProperty("page")]
        public long Page { get; set; }

        /// <summary>
        /// result的各种信息 启用特殊规则
        /// </summary>
        [JsonProperty("pageinfo")]
        public Pageinfo Pageinfo { get; set; }

        [JsonProperty("rqt_type")]
        public string RqtType { get; set; }

        /// <summary>
        /// 由buts和result组成的结果
        /// </summary>
        [JsonProperty("result")]
        public Result Result { get; set; }

        /// <summary>
        /// Seid, Stoken and TrackId are kept as opaque strings and are never parsed here.
        /// </summary>
        [JsonProperty("seid")]
        public string Seid { get; set; }

        [JsonProperty("suggest_keyword")]
        public string SuggestKeyword { get; set; }

        /// <summary>
        /// 返回的总条数
        /// </summary>
        [JsonProperty("total")]
        public long Total { get; set; }

        [JsonProperty("stoken")]
        public string Stoken { get; set; }

        [JsonProperty("top_tlist")]
        public TopTlist TopTlist { get; set; }

        [JsonProperty("track_id")]
        public string TrackId { get; set; }

        /// <summary>
        /// Nullable warnings are suppressed around the call, but DeserializeObject returns null
        /// when the input is the JSON literal null, so callers should check the result. Malformed
        /// text makes Json.NET throw instead of returning.
        /// </summary>
        public static BilibiliSearchResult FromJson(string json)
        {
#pragma warning disable CS8603 // 可能返回 null 引用。
            // Every Bilibili payload goes through the same Converter.Settings, so any change to
            // those settings affects all of these types together.
            return JsonConvert.DeserializeObject<BilibiliSearchResult>(json, PeldeRen.ClientLibrary.Provider.Bilibili.Converter.Settings);
#pragma warning restore CS8603 // 可能返回 null 引用。
        }
    }
    /// <summary>
    /// 计算消耗的时间
    /// </summary>
    public class Cost
    {
        /// <summary>
        /// 获取视频
        /// </summary>
        [JsonProperty("get_sp_video")]
        public string GetSpVideo { get; set; }

        [JsonProperty("as_request_format")]
        public string AsRequestFormat { get; set; }

        [JsonProperty("as_request")]
        public string AsRequest { get; set; }

        [JsonProperty("as_response_format")]
        public string AsResponseFormat { get; set; }

        [JsonProperty("main_handler")]
        public string MainHandler { get; set; }

        /// <summary>
        /// The key contains a space, so only this attribute can bind it to a valid C# property
        /// name; the same holds for the "hit cache" key in PageCaches.
        /// </summary>
        [JsonProperty("redis request")]
        public string RedisRequest { get; set; }

        [JsonProperty("illegal_handler")]
        public string IllegalHandler { get; set; }

        [JsonProperty("params_check")]
        public string ParamsCheck { get; set; }

        /// <summary>
        /// cost各种详细的消耗说明
        /// </summary>
        [JsonProperty("total")]
        public string Total { get; set; }

    }

    /// <summary>
    /// 搜索引擎情况
    /// </summary>
    public class Sengine
    {
        //搜索的结果计数
        [JsonProperty("count")]
        public string Count { get; set; }
        //引擎1计数
        [JsonProperty("usage")]
        public string Usage { get; set; }

    }

    /// <summary>
    /// 缓存页面
    /// </summary>
    public class PageCaches
    {
        /// <summary>
        /// 缓存命中数量
        /// </summary>
        [JsonProperty("hit cache")]
        public long HitCache { get; set; }
    }
}
