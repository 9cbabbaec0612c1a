using System;
using System.Runtime.CompilerServices;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// 同步状态改变
    /// </summary>
    public class SyncStateChangedEventArgs:EventArgs
    {
        /// <summary>
        /// 同步状态改变
        /// </summary>
        /// <param name="isSynchronizing">是否正在同步</param>
        /// <param name="isFullSync">是否为全量同步</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SyncStateChangedEventArgs(bool isSynchronizing,bool isFullSync)
        {
            // Both flags are fixed when the event is raised; full sync only matters while
            // synchronizing.
            IsSynchronizing = isSynchronizing;
            IsFullSync = isFullSync;
        }

        /// <summary>
        /// 是否正在同步
        /// </summary>
        public bool IsSynchronizing { get; set; }

        /// <summary>
        /// 是否全量同步
        /// </summary>
        public bool IsFullSync { get; set; }
    }
}
