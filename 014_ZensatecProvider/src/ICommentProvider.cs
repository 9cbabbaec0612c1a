using Torlatro.DmEngine;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zensatec.Provider
{
    /// <summary>
    /// 弹幕提供接口
    /// </summary>
    public interface ICommentProvider
    {
        /// <summary>
        /// 提供者接口版本
        /// </summary>
        int Version { get; }

        /// <summary>
        /// 获取哈希
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        string GetHash(string url);

        /// <summary>
        /// URL合法检查
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        bool CheckUrl(string url);

        /// <summary>
        /// 支持类型
        /// </summary>
        string[] SupportUrls { get; }

        /// <summary>
        /// 源的显示名称
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Http客户端工厂
        /// </summary>
        IHttpClientFactory HttpClientFactory { get; set; }

        /// <summary>
        /// 源的配置
        /// </summary>
        IReadOnlyDictionary<string, string> ProviderConfig { get; set; }

        /// <summary>
        /// 搜索弹幕
        /// </summary>
        /// <returns></returns>
        Task<SearchResult[]> Search(SearchConditions condition);

        /// <summary>
        /// 获取合集结果
        /// </summary>
        /// <param name="collectionResult"></param>
        /// <returns></returns>
        Task<SearchResult[]> GetSubResults(SearchResult collectionResult);

        /// <summary>
        /// 根据弹幕页面链接获取对应弹幕
        /// </summary>
        /// <param name="searchResultUrl"></param>
        /// <returns></returns>
        Task<List<DmItem>> GetComments(string searchResultUrl);

        /// <summary>
        /// 直接解析弹幕内容
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<List<DmItem>> ParseInputString(string input);
    }
}
