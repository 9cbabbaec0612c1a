using System.ComponentModel;

namespace Zensatec.Player
{
    /// <summary>
    /// 播放状态
    /// </summary>
    public enum MediaStatus
    {
        /// <summary>
        /// 没有什么特殊状况
        /// </summary>
        [Description("等待")]
        NothingSpecial = 0,
        /// <summary>
        /// 正在打开文件
        /// </summary>
        [Description("正在打开")]
        Opening = 1,

        /// <summary>
        /// 正在缓冲资源
        /// </summary>
        [Description("正在缓冲")]
        Buffering = 2,

        /// <summary>
        /// 正在播放
        /// </summary>
        [Description("正在播放")]
        Playing = 3,

        /// <summary>
        /// 播放暂停
        /// </summary>
        [Description("暂停")]
        Paused = 4,

        /// <summary>
        /// 停止
        /// </summary>
        [Description("已停止")]
        Stopped = 5,

        /// <summary>
        /// 播放结束
        /// </summary>
        [Description("播放结束")]
        Ended = 6,

        /// <summary>
        /// 发生错误
        /// </summary>
        [Description("错误")]
        Error = 7,
    }
}
