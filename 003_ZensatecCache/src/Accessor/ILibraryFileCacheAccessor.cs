/*
 * Contract for the library of local media files keyed by Guid file id, plus a separate record of
 * remote files keyed by path. Migrate takes a whole array of entries, and IsMigrationFinished
 * reports its state. The Update methods each change one aspect of one file by id: last play,
 * match, thumbnail or standalone flag. Files can be removed in batches by path, id or hash.
 */
using System;
using System.Collections.Generic;
using Zensatec.Cache.LiteEntity;

namespace Zensatec.Cache.Accessor
{
    public interface ILibraryFileCacheAccessor
    {
        bool IsMigrationFinished { get; }
        void Migrate(LibraryFileLiteEntity[] libraryFiles);
        IReadOnlyCollection<LibraryFileLiteEntity> GetAllLibraryFiles();
        LibraryFileLiteEntity CreateNewLibraryFile();
        LibraryFileLiteEntity FindByFileId(Guid fileId);
        bool AddOrUpdate(LibraryFileLiteEntity entity);
        void RemoveByPath(IEnumerable<string> paths);
        void RemoveById(IEnumerable<Guid> fileIds);
        void RemoveByHash(IEnumerable<string> hashes);
        void UpdateLastPlay(Guid fileId, DateTime? lastPlay);
        void UpdateMatch(Guid fileId, int animeId, long episodeId, string animeTitle, string episodeTitle);
        void ResetThumbnail(Guid fileId);
        void UpdateThumbnail(Guid fileId, DateTime? lastThumbnail, int thumbFailed, int? duration);
        void UpdateStandalone(Guid fileId, bool isStandalone);
        void AddOrUpdateRemoteFile(string path, string name, string hash, long size);
        RemoteFileLiteEntity FindRemoteFileByPath(string path);
    }
}
