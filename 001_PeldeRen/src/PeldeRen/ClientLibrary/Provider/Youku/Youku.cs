/*
 * Plain data holders for Youku danmaku: a wrapper whose result array holds comment items, plus a
 * page config type grouping video and show identifiers.
 */
using System.Xml.Serialization;

namespace PeldeRen.ClientLibrary.Provider.Youku
{
    //优酷视频弹幕API

    public class YoukuDanmaku
    {
        public YoukuDanmakuItem[] result { get; set; }
    }

    /// <summary>
    /// 优酷各弹幕对象
    /// </summary>
    public class YoukuDanmakuItem
    {
        public long id { get; set; } 
        public string content { get; set; }  //弹幕内容
        /// <summary>
        /// An int, so offsets are whole units only, unlike the float QQ timepoint.
        /// </summary>
        public int playat { get; set; }     //弹幕发送时间偏移量
        public string uid { get; set; }
    }

    public class YoukuPageConfig
    {
        public string videoId { get; set; }
        public string showid { get; set; }
        public string catId { get; set; }
        /// <summary>
        /// Kept as a string like the other config fields, so numeric use needs parsing.
        /// </summary>
        public string seconds { get; set; }
    }
}
