using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// The one play list, file paths in the SQLite table "PlayList".
    /// </summary>
    public interface IPlayListAccessor
    {
        Task<List<string>> ReadPlayList();
        Task<int> AddToPlayList(IEnumerable<string> filePathList);
        Task<int> AddToPlayList(string filePath);
        Task<int> RemoveFromPlayList(string filePath);
        Task ClearPlayList();
    }
}
