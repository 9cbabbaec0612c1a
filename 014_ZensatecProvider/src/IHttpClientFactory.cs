using System;
using System.Net.Http;

namespace Zensatec.Provider
{
    /// <summary>
    /// 用于接收HttpClient的工厂
    /// </summary>
    public interface IHttpClientFactory
    {
        /// <summary>
        /// 获取HttpClient
        /// </summary>
        /// <returns></returns>
        HttpClient GetHttpClient();
        /// <summary>
        /// 获取指定配置HttpClient
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        HttpClient GetHttpClient(string key);
        /// <summary>
        /// 默认Handler构建
        /// </summary>
        Func<HttpClientHandler> DefaultHandler { get; }
        /// <summary>
        /// 注册Handler构建
        /// </summary>
        /// <param name="key"></param>
        /// <param name="handler"></param>
        void RegisterHandler(string key, HttpClientHandler handler);
        /// <summary>
        /// 注册handler构建工厂
        /// </summary>
        /// <param name="key"></param>
        /// <param name="handlerBuilder"></param>
        /// <returns></returns>
        bool TryRegisterHandler(string key, Func<HttpClientHandler> handlerBuilder);
        /// <summary>
        /// 获取指定key的Handler实例
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        HttpClientHandler GetHandlerInstance(string key = "");
    }
}
