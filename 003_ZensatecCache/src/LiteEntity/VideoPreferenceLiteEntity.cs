using LiteDB;
using System.Collections.Generic;

namespace Zensatec.Cache.LiteEntity
{
    /// <summary>
    /// Per-file playback choices such as tracks, external files and opening/ending ranges.
    /// </summary>
    public class VideoPreferenceLiteEntity
    {
        /// <summary>
        /// Collection name; existing preferences stay under the old name if this changes.
        /// </summary>
        public const string CollectionName = "videopreferences";

        #region 数据库字段
        /// <summary>
        /// ID
        /// </summary>
        public ObjectId Id { get; set; }
        /// <summary>
        /// 视频路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 字幕名称
        /// </summary>
        public string SubtitleName { get; set; }
        /// <summary>
        /// 音轨名称
        /// </summary>
        public string AudioTrackName { get; set; }
        /// <summary>
        /// 外部字幕路径
        /// </summary>
        public string ExternalSubtitleFile { get; set; }
        /// <summary>
        /// 外部音轨路径
        /// </summary>
        public string ExternalAudioFile { get; set; }
        /// <summary>
        /// 加载的本地弹幕文件
        /// </summary>
        public List<string> LocalCommentFiles { get; set; }
        /// <summary>
        /// 片头片尾时间
        /// </summary>
        public List<TimeRange> OpeningTimes { get; set; }
        #endregion
    }
}
