/*
 * Carries the playback position, as a fraction of the total length, to position-change handlers;
 * it is fixed at construction.
 */
using System;

namespace Zensatec.Player
{
    /// <summary>
    /// 播放进度变化后引发的事件
    /// </summary>
    public class MediaPlayerPositionChangedEventArgs : EventArgs
    {
        private float _newPosition;

        public MediaPlayerPositionChangedEventArgs(float newPosition)
        {
            // Stored as given with no clamping, so keeping it within 0.0 to 1.0 is up to the
            // caller.
            NewPosition = newPosition;
        }

        #region 属性

        /// <summary>
        /// 获取进度比 取值为(0.0~1.0)
        /// </summary>
        public float NewPosition
        {
            get { return _newPosition; }
            private set { _newPosition = value; }
        }

        #endregion
    }
}
