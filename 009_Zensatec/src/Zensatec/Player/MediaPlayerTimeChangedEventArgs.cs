/*
 * Carries the playback time in milliseconds to time-change handlers, with a flag telling whether
 * the change came from a seek.
 */
using System;

namespace Zensatec.Player
{
    /// <summary>
    /// 播放时间变化后引发的事件
    /// </summary>
    public class MediaPlayerTimeChangedEventArgs : EventArgs
    {
        private long _newTime;
        private bool _isSeek = false; // 是否来自跳转

        public MediaPlayerTimeChangedEventArgs(long newTime)
        {
            // IsSeek is not taken here; it stays false unless set afterwards.
            NewTime = newTime;
        }

        #region 属性

        /// <summary>
        /// 获取播放时刻，以毫秒为单位
        /// </summary>
        public long NewTime
        {
            get { return _newTime; }
            private set { _newTime = value; }
        }

        /// <summary>
        /// 获取是否来自跳转
        /// </summary>
        public bool IsSeek
        {
            get { return _isSeek; }
            // Unlike NewTime, this setter is public, so any code holding the args can change it.
            set { _isSeek = value; }
        }

        #endregion
    }
}
