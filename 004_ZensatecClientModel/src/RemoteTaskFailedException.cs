/*
 * Exception that carries an AutoDownloadFailedReason for a failed remote task.
 */
using System;
using System.Runtime.CompilerServices;

namespace Zensatec.ClientModel
{
    public class RemoteTaskFailedException : Exception
    {
        readonly AutoDownloadFailedReason reason;

        /// <summary>
        /// No message is passed to the base Exception, so Reason holds the cause.
        /// </summary>
        public RemoteTaskFailedException(AutoDownloadFailedReason reason)
        {
            this.reason = reason;
        }

        public AutoDownloadFailedReason Reason
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return reason; }
        }
    }
}
