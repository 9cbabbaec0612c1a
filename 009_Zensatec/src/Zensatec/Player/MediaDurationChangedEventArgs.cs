/*
 * Carries the new total media length in milliseconds to duration-change handlers; the value is
 * fixed once the args are built.
 */
using System;

namespace Zensatec.Player
{
    /// <summary>
    /// 媒体总长度变化后引发的事件
    /// </summary>
    public class MediaDurationChangedEventArgs : EventArgs
    {
        private long _newDuration;

        public MediaDurationChangedEventArgs(long newDuration)
        {
            // Goes through the private setter, so handlers can only read it.
            NewDuration = newDuration;
        }

        #region 属性

        /// <summary>
        /// 获取当前音视频总长度 (ms)
        /// </summary>
        public long NewDuration
        {
            get { return _newDuration; }
            private set { _newDuration = value; }
        }

        #endregion
    }
}
