/*
 * Exception for a source that needs login. It stores only the source name in SourceProvider and
 * passes no message to Exception.
 */
using System;

namespace Zensatec.Provider
{
    /// <summary>
    /// 需要登录的错误
    /// </summary>
    public class NeedLoginException : Exception
    {
        /// <summary>
        /// 源提供接口
        /// </summary>
        public string SourceProvider { get; set; }
        public NeedLoginException(string sourceProvider)
        {
            SourceProvider = sourceProvider;
        }
    }
}
