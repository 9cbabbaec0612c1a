/*
 * Carries one MediaStatus value as event data; it is set once through the constructor and can only
 * be read afterwards.
 */
using System;

namespace Zensatec.Player
{
    public class MediaStateChangedEventArgs : EventArgs
    {
        private MediaStatus _newStatus;
        public MediaStatus NewStatus
        {
            get { return _newStatus; }
            private set { _newStatus = value; }
        }

        public MediaStateChangedEventArgs(MediaStatus newStatus)
        {
            this.NewStatus = newStatus;
        }
    }
}
