/*
 * Event data carrying one AutoDownloadRule, which the constructor stores in a settable property.
 */
using Zensatec.Configuration;
using System;
using System.Runtime.CompilerServices;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// 添加定时下载事件
    /// </summary>
    public class AutoDownloadRuleAddedEventArgs : EventArgs
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AutoDownloadRuleAddedEventArgs(AutoDownloadRule autoDownloadRule)
        {
            AutoDownloadRule = autoDownloadRule;
        }

        /// <summary>
        /// Has a public setter, so a handler can replace the rule after the event is raised.
        /// </summary>
        public AutoDownloadRule AutoDownloadRule { get; set; }
    }
}
