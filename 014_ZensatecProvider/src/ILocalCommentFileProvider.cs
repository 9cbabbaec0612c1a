/*
 * Parses a local comment file at a given path, asynchronously, into a list of DmItem.
 */
using Torlatro.DmEngine;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zensatec.Provider
{
    /// <summary>
    /// 本地弹幕提供器
    /// </summary>
    public interface ILocalCommentFileProvider
    {
        Task<List<DmItem>> ParseLocalFile(string filePath);
    }
}
