/*
 * Declares the video library. It covers an asynchronous Initialize, a read-only view of the video
 * files, and adding and removing videos. Lookups go by path, hash, episode id or id. It also
 * covers match updates, Save and management of the library folders.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Zensatec.ClientModel.Cache;
using Zensatec.Entity.ServiceEntity;
using JetBrains.Annotations;

namespace Zensatec.ClientModel
{
    public interface ILibraryManager
    {
        Task Initialize();

        /// <summary>
        /// ReadOnlyCollection has no mutating members, so callers change the library only through
        /// the add and remove methods.
        /// </summary>
        ReadOnlyCollection<VideoFile> VideoFiles { get; }
        string[] LibraryFolders { get; }

        bool IsInitializedBefore { get; }
        bool IsFileChanged { get; set; }
        string ThumbnailCacheFolder { get; }

        /// <summary>
        /// With params, callers can pass a single path, several paths or an array.
        /// </summary>
        Task RemoveVideoFilesByPath(params string[] videoFilePaths);
        Task<VideoFile> AddVideoFile(string filePath);
        Task RemoveVideoFilesByEntities(params VideoFile[] videoFiles);
        Task Save();
        /// <summary>
        /// The progress reporter is optional and may be null, as the CanBeNull annotation and the
        /// default value mark.
        /// </summary>
        ILibraryBackgroundWorker GetBackgroundWorker([CanBeNull]System.IProgress<string> progressReporter = null);
        Task<VideoFile> FindVideoFileByPath(string file);
        Task AddLastPlay(string filePath);
        Task<VideoFile> FindVideoFileByEpisodeId(long episodeId);
        Task UpdateMatch(string hash, MatchResult match);
        Task<VideoFile> FindVideoFileByHash(string hash);
        bool IsFileSupported(string filePath);
        bool AddLibraryFolder(string dirPath);
        bool RemoveLibraryFolder(string dirPath);

        Task<VideoFile> FindVideoFileById(string id);
    }
}
