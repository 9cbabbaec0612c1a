/*
 * A local provider has no search of its own. Search and GetSubResults throw at once, and comments
 * come from parsing the file whose path is passed as the address.
 */
using Zensatec.Provider;
using Torlatro.DmEngine;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PeldeRen.ClientLibrary.Provider.Local
{
    partial class LocalProvider
    {
        /// <summary>
        /// 本地文件不支持搜索。
        /// </summary>
        public Task<SearchResult[]> Search(SearchConditions condition)
        {
            throw new NotSupportedException();
        }

        public Task<SearchResult[]> GetSubResults(SearchResult collectionResult)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 地址即本地文件路径。
        /// </summary>
        public Task<List<DmItem>> GetComments(string searchResultUrl)
        {
            // No validation happens here; the path goes straight to ParseLocalFile and its task is
            // returned.
            return ParseLocalFile(searchResultUrl);
        }
    }
}
