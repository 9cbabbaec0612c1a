/*
 * Keeps one process-wide registry of HttpClientHandler instances keyed by string, with the
 * built-in handler registered under the empty key when the type is first used. GetHttpClient looks
 * up a key's handler and wraps it in a new HttpClient that shares the handler, adding no-cache
 * headers, gzip/deflate acceptance, a 20-second timeout and the configured user agent.
 * RegisterHandler replaces and disposes an existing handler, while TryRegisterHandler only fills
 * an empty key. The built-in handler reroutes requests whose host is listed in SiteAddresses.
 */
using Zensatec.Provider;
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace PeldeRen.ClientLibrary.Tool
{
    /// <summary>
    /// HttpClient工厂
    /// </summary>
    public class HttpClientFactory : IHttpClientFactory
    {
        /// <summary>
        /// 单例HttpClient工厂实例
        /// </summary>
        public static IHttpClientFactory Default { get; } = new HttpClientFactory();

        /// <summary>
        /// Default is assigned before this body runs, so the empty key that GetHttpClient() and
        /// GetHandlerInstance() use already has a handler before any client can be requested.
        /// </summary>
        static HttpClientFactory()
        {
            Default.TryRegisterHandler(string.Empty, Default.DefaultHandler);
        }

        /// <summary>
        /// HttpClientHandler保存伪静态类
        /// </summary>
        private ConcurrentDictionary<string, HttpClientHandler> HttpHandlers { get; }

        /// <summary>
        /// 构造HttpClient工厂
        /// </summary>
        private HttpClientFactory()
        {
            // Keys use the default string comparison, which is case-sensitive, unlike the
            // case-insensitive host lookup in SiteAddresses.
            HttpHandlers = new ConcurrentDictionary<string, HttpClientHandler>();
        }

        #region IHttpClientFactory接口内容

        /// <summary>
        /// 使用默认HttpClientHandler获取HttpClient实例
        /// </summary>
        /// <returns>HttpClient实例</returns>
        public HttpClient GetHttpClient() => GetHttpClient(string.Empty);

        /// <summary>
        /// 根据设置的值获取HttpClient实例
        /// </summary>
        /// <param name="key">要用的HttpClientHandler的key</param>
        /// <returns>用指定的HttpClientHandler创建的HttpClient实例</returns>
        public HttpClient GetHttpClient(string key)
        {
            // Passing false means disposing the returned client leaves the shared handler open for
            // other clients. An unregistered key throws KeyNotFoundException from the indexer.
            HttpClient client = new HttpClient(HttpHandlers[key], false)
            {
                Timeout = TimeSpan.FromSeconds(20),
                DefaultRequestHeaders =
                {
                    CacheControl = new CacheControlHeaderValue()
                    {
                        NoCache = true,
                        NoStore = true,
                        MaxAge = TimeSpan.Zero
                    },
                    AcceptEncoding =
                    {
                        new StringWithQualityHeaderValue("gzip"),
                        new StringWithQualityHeaderValue("deflate")
                    }
                }
            };
            // The user agent is read on every call, so a configuration change affects only clients
            // created afterwards.
            if (!string.IsNullOrWhiteSpace(ClientConfiguration.Current.UserAgent))
            {
                client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", ClientConfiguration.Current.UserAgent);
            }
            return client;
        }

        /// <summary>
        /// 使用指定HttpClientHandler注册HttpClient隔离
        /// </summary>
        /// <param name="key">HttpClientHandler的键名</param>
        /// <param name="handler">HttpClientHandler实例</param>
        /// <remarks>该方法会覆盖之前对应键的HttpClientHandler处理</remarks>
        public void RegisterHandler(string key, HttpClientHandler handler)
        {
            // A null handler is ignored, and any existing registration for the key stays in place.
            if (handler != null)
            {
                if (HttpHandlers.ContainsKey(key))
                {
                    // The old handler is disposed before it is overwritten, so clients already
                    // created from it will fail on their next request.
                    HttpHandlers[key]?.Dispose();
                }
                HttpHandlers[key] = handler;
            }
        }

        /// <summary>
        /// 使用指定方法尝试注册一个新的HttpClientHandler
        /// </summary>
        /// <param name="key">HttpClientHandler的键名</param>
        /// <param name="handlerBuilder">HttpClientHandler构造方法</param>
        /// <returns>构造结果</returns>
        /// <remarks>若构造方法为空，或之前键已经定义了HttpClientHandler，该方法返回false</remarks>
        public bool TryRegisterHandler(string key, Func<HttpClientHandler> handlerBuilder)
        {
            if (handlerBuilder == null)
            {
                return false;
            }
            // When the key is already present, the builder is never invoked, so no handler is
            // created and then discarded.
            if (HttpHandlers.ContainsKey(key))
            {
                return false;
            }
            HttpHandlers[key] = handlerBuilder();
            return true;
        }

        /// <summary>
        /// 默认的HttpClientHandler构造方法
        /// </summary>
        /// <remarks>该构造方法会使用当前配置中所需要的代理来进行操作。会自动启用Cookie和解压缩方法</remarks>
        public Func<HttpClientHandler> DefaultHandler { get; } = () =>
        {
            // Each call builds a new handler. The proxy is read at build time, so a registered
            // handler keeps the proxy that was configured when it was built.
            HttpClientHandler handler = new SiteAddressHandler
            {
                UseCookies = true,
                AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
            };
            if (ClientConfiguration.Current.Proxy != null)
            {
                handler.UseProxy = true;
                handler.Proxy = ClientConfiguration.Current.Proxy;
            }
            return handler;
        };

        /// <summary>
        /// 获取指定key的HttpClientHandler实例
        /// </summary>
        /// <param name="key">HttpClientHandler键名</param>
        /// <returns>HttpClientHandler实例</returns>
        public HttpClientHandler GetHandlerInstance(string key = "") => HttpHandlers[key];

        #endregion

        /// <summary>
        /// 站点地址映射：键为站点主机名，值为替代地址（如 http://127.0.0.1:8080，取其协议、主机与端口）；仅在设置后使用
        /// </summary>
        public static ConcurrentDictionary<string, string> SiteAddresses { get; } = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 默认HttpClientHandler：请求的主机在站点地址映射中时改发到替代地址
        /// </summary>
        private class SiteAddressHandler : HttpClientHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The lookup ignores case. A mapped value that is not an absolute URI makes the
                // Uri constructor throw.
                if (SiteAddresses.TryGetValue(request.RequestUri.Host, out var address))
                {
                    var target = new Uri(address);
                    // Only the scheme, host and port are replaced, and the path and query are
                    // kept. When the mapped address has no explicit port, Port takes that scheme's
                    // default port.
                    request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri;
                }
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
