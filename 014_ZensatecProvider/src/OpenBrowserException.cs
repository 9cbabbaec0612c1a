/*
 * An exception that carries the page address to open in a browser; it sets no message of its own.
 */
using System;

namespace Zensatec.Provider
{
    /// <summary>
    /// 需要在浏览器中打开页面的错误
    /// </summary>
    public class OpenBrowserException : Exception
    {
        /// <summary>
        /// 要打开的页面地址
        /// </summary>
        public string Url { get; set; }

        public OpenBrowserException(string url)
        {
            Url = url;
        }
    }
}
