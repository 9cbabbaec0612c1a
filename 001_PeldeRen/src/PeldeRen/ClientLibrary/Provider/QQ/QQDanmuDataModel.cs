using System.Collections.Generic;

namespace PeldeRen.ClientLibrary.Provider.QQ
{
    /// <summary>
    /// 腾讯弹幕数据集定义
    /// </summary>
    public class QQBarrageBase20230329
    {
        /// <summary>
        /// 分片数据径
        /// </summary>
        public Dictionary<string, QQBarrageBaseSegmentIndex20230329> segment_index { get; set; }
    }

    /// <summary>
    /// 弹幕分片数据段定义
    /// </summary>
    public class QQBarrageBaseSegmentIndex20230329
    {
        /// <summary>
        /// 弹幕分片起点
        /// </summary>
        public string segment_start { get; set; }

        /// <summary>
        /// 弹幕分配名称
        /// </summary>
        public string segment_name { get; set; }
    }

    /// <summary>
    /// 分段弹幕数据定义
    /// </summary>
    public class QQDanmu20230329
    {
        /// <summary>
        /// 弹幕数据
        /// </summary>
        public QQDanmuItem20230329[] barrage_list { get; set; }
    }

    /// <summary>
    /// 单条弹幕数据定义
    /// </summary>
    public class QQDanmuItem20230329
    {
        /// <summary>
        /// 弹幕ID
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 弹幕时间轴时间显示(ms)
        /// </summary>
        public int time_offset { get; set; }

        /// <summary>
        /// 弹幕
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 弹幕发送时间
        /// </summary>
        public long create_time { get; set; }
    }
}
