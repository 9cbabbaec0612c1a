/*
 * Stores a media library index in the "libraryfiles" collection of the shared LiteDB database, and
 * a path-keyed table of remote files in "remotefiles". Migrate bulk-loads existing entries once,
 * guarded by a "LibraryFile" record in LiteDb's migrations table. After that, callers work on
 * single records: CreateNewLibraryFile gives out an entity with a new ObjectId for AddOrUpdate,
 * the Remove methods delete by path, FileId or hash, and the Update methods load a record by
 * FileId, change some fields and write it back. An absent FileId makes the update methods do
 * nothing.
 */
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using Zensatec.Cache.LiteEntity;

namespace Zensatec.Cache.Accessor.Implementation
{
    public class LibraryFileCacheAccessor : ILibraryFileCacheAccessor
    {
        /// <summary>
        /// 是否迁移完成
        /// </summary>
        public bool IsMigrationFinished => LiteDb.Default.CheckMigrationStatus("LibraryFile");
        /// <summary>
        /// Runs only while the "LibraryFile" migration is unfinished. The FileId, Hash and Path
        /// indexes are created even for an empty array. Entries are inserted in batches of 5000, so
        /// 12000 entries go in as 5000, 5000 and 2000. If the insert throws, the finished flag is
        /// never set and the next call runs the load again.
        /// </summary>
        public void Migrate(LibraryFileLiteEntity[] libraryFiles)
        {
            if (IsMigrationFinished) return;
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<LibraryFileLiteEntity>("libraryfiles");
                collection.EnsureIndex(x => x.FileId);
                collection.EnsureIndex(x => x.Hash);
                collection.EnsureIndex(x => x.Path);

                if (libraryFiles.Length > 0)
                    collection.InsertBulk(libraryFiles, batchSize: 5000);
            });
            // The flag is written after the insert, so every later call skips the whole method,
            // even when new entries are passed.
            LiteDb.Default.SetMigrationAsFinished("LibraryFile");
        }
        /// <summary>
        /// 获取所有库文件
        /// </summary>
        public IReadOnlyCollection<LibraryFileLiteEntity> GetAllLibraryFiles()
        {
            return LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<LibraryFileLiteEntity>("libraryfiles");
                // The whole collection is read into an array, so the returned collection is a
                // snapshot that later database writes do not change.
                return collection.FindAll().ToArray();
            });
        }

        /// <summary>
        /// 根据文件编号获取库文件
        /// </summary>
        /// <param name="fileId">文件编号</param>
        public LibraryFileLiteEntity FindByFileId(Guid fileId)
        {
            return LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<LibraryFileLiteEntity>("libraryfiles");
                collection.EnsureIndex(x => x.FileId);
                // Returns null when no record has this FileId.
                return collection.FindOne(x => x.FileId == fileId);
            });
        }

        /// <summary>
        /// Only assigns a new ObjectId; nothing is stored until the entity is passed to
        /// AddOrUpdate.
        /// </summary>
        public LibraryFileLiteEntity CreateNewLibraryFile()
        {
            var entity = new LibraryFileLiteEntity
            {
                Id = ObjectId.NewObjectId()
            };
            return entity;
        }

        public bool AddOrUpdate(LibraryFileLiteEntity entity)
        {
            return LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<LibraryFileLiteEntity>("libraryfiles");
                // Upsert keys on Id: it returns true when it inserted a new document and false
                // when it replaced an existing one.
                return collection.Upsert(entity);
            });
        }
        
        public void RemoveByPath(IEnumerable<string> paths)
        {
            // The input is copied into an array once, so the DeleteMany predicate tests each
            // document's Path against a fixed set; an empty input deletes nothing.
            var pathArr = paths.ToArray();
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<LibraryFileLiteEntity>("libraryfiles");
                collection.EnsureIndex(x => x.Path);
                collection.DeleteMany(x => pathArr.Contains(x.Path));
            });
        }

        public void RemoveById(IEnumerable<Guid> fileIds)
        {
            // Follows the same pattern as RemoveByPath, but matches on FileId.
            var idArr = fileIds.ToArray();
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<LibraryFileLiteEntity>("libraryfiles");
                collection.EnsureIndex(x => x.FileId);
                collection.DeleteMany(x => idArr.Contains(x.FileId));
            });
        }

        public void RemoveByHash(IEnumerable<string> hashes)
        {
            var hashArr = hashes.ToArray();
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<LibraryFileLiteEntity>("libraryfiles");
                collection.EnsureIndex(x => x.Hash);
                // Every document whose Hash is in the set is removed, so records at different
                // paths that share a hash are deleted together.
                collection.DeleteMany(x => hashArr.Contains(x.Hash));
            });
        }
        /// <summary>
        /// Loads the record by FileId, changes only LastPlay (a null value clears it) and saves it;
        /// an unknown FileId is ignored.
        /// </summary>
        public void UpdateLastPlay(Guid fileId, DateTime? lastPlay)
        {
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<LibraryFileLiteEntity>("libraryfiles");
                collection.EnsureIndex(x => x.FileId);
                var item = collection.FindOne(x => x.FileId == fileId);
                if (item != null)
                {
                    item.LastPlay = lastPlay;
                    collection.Update(item);
                }
            });
        }

        /// <summary>
        /// Writes the four match fields together on the record found by FileId; if no record is
        /// found, nothing changes.
        /// </summary>
        public void UpdateMatch(Guid fileId, int animeId, long episodeId, string animeTitle, string episodeTitle)
        {
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<LibraryFileLiteEntity>("libraryfiles");
                collection.EnsureIndex(x => x.FileId);
                var item = collection.FindOne(x => x.FileId == fileId);
                if (item != null)
                {
                    item.AnimeId = animeId;
                    item.EpisodeId = episodeId;
                    item.AnimeTitle = animeTitle;
                    item.EpisodeTitle = episodeTitle;
                    collection.Update(item);
                }
            });
        }

        /// <summary>
        /// Setting LastThumbnail to null and ThumbFailed to 0 undoes the values UpdateThumbnail
        /// stores for this file, while Duration is left as it is.
        /// </summary>
        public void ResetThumbnail(Guid fileId)
        {
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<LibraryFileLiteEntity>("libraryfiles");
                collection.EnsureIndex(x => x.FileId);
                var item = collection.FindOne(x => x.FileId == fileId);
                if (item != null)
                {
                    item.LastThumbnail = null;
                    item.ThumbFailed = 0;
                    collection.Update(item);
                }
            });
        }

        /// <summary>
        /// Overwrites all three values from the arguments, so a null duration clears any stored
        /// one.
        /// </summary>
        public void UpdateThumbnail(Guid fileId, DateTime? lastThumbnail, int thumbFailed, int? duration)
        {
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<LibraryFileLiteEntity>("libraryfiles");
                collection.EnsureIndex(x => x.FileId);
                var item = collection.FindOne(x => x.FileId == fileId);
                if (item != null)
                {
                    item.LastThumbnail = lastThumbnail;
                    item.ThumbFailed = thumbFailed;
                    item.Duration = duration;
                    collection.Update(item);
                }
            });
        }

        public void UpdateStandalone(Guid fileId, bool isStandalone)
        {
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<LibraryFileLiteEntity>("libraryfiles");
                collection.EnsureIndex(x => x.FileId);
                var item = collection.FindOne(x => x.FileId == fileId);
                if (item != null)
                {
                    item.IsStandalone = isStandalone;
                    collection.Update(item);
                }
            });
        }

        /// <summary>
        /// Keyed by Path: an unknown path gets a new document with a fresh ObjectId, while a known
        /// path keeps its Id and has Name, Hash and Size overwritten. In both branches Upsert
        /// writes the document by Id.
        /// </summary>
        public void AddOrUpdateRemoteFile(string path, string name, string hash, long size)
        {
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<RemoteFileLiteEntity>("remotefiles");
                collection.EnsureIndex(x => x.Path);
                collection.EnsureIndex(x => x.Hash);

                var entity = collection.FindOne(x => x.Path == path);
                if (entity == null)
                {
                    entity = new RemoteFileLiteEntity
                    {
                        Id = ObjectId.NewObjectId(),
                        Path = path,
                        Name = name,
                        Hash = hash,
                        Size = size
                    };
                    collection.Upsert(entity);
                }
                else
                {
                    entity.Name = name;
                    entity.Hash = hash;
                    entity.Size = size;
                    collection.Upsert(entity);
                }
            });
        }

        public RemoteFileLiteEntity FindRemoteFileByPath(string path)
        {
            return LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<RemoteFileLiteEntity>("remotefiles");
                collection.EnsureIndex(x => x.Path);
                // Returns null when no remote file has this exact path.
                return collection.FindOne(x => x.Path == path);
            });
        }
    }
}
