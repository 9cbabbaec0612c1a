using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torlatro.Injection;
using Zensatec.Cache.Accessor;
using Zensatec.Cache.Accessor.Implementation;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;

namespace Zensatec.Cache
{
    /// <summary>
    /// The program's library files beside the files already held in the library file cache.
    /// </summary>
    public class Library
    {
        public static Library Instance { get; } = new Library();

        private readonly ILibraryFileCacheAccessor m_libraryFileCache = new LibraryFileCacheAccessor();

        public Task<IEnumerable<VideoFile>> GetFilesAsync() =>
            Task.FromResult<IEnumerable<VideoFile>>(InjectionContext.Default.GetObject<ILibraryManager>().VideoFiles);

        /// <summary>
        /// Upper-case hashes of the files in the library file cache.
        /// </summary>
        public Task<ICollection<string>> GetRegisteredHashesAsync() =>
            Task.Run<ICollection<string>>(() => new HashSet<string>(m_libraryFileCache.GetAllLibraryFiles()
                .Where(f => f.Hash != null).Select(f => f.Hash.ToUpper())));
    }
}
