/*
 * Manages playlists in the LiteDB "playlists" collection. Each playlist is a document keyed by
 * Guid, with a name, an IsDefault flag, a creation time and an ordered list of file paths. The
 * public methods run Migrate before they read or write. On its first run for an instance, Migrate
 * moves the file paths from the SQLite PlayListEntity table into one default playlist that has a
 * fixed Guid. Several methods look up a playlist by id and create it through the private
 * CreateNewPlayList if it is missing. That method makes a playlist the default only when the
 * collection is empty.
 */
using Zensatec.Cache.Entity;
using Zensatec.Cache.LiteEntity;
using LiteDB;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zensatec.Cache.Accessor.Implementation
{
    public class PlayListAccessor: IPlayListAccessor
    {
        /// <summary>
        /// Per-instance flag set once Migrate has run, so each later call skips the
        /// migration-status check.
        /// </summary>
        private bool m_isMigrationFinished;

        public Guid GetDefaultPlayListId()
        {
            this.Migrate();

            return LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<PlayListLiteEntity>("playlists");
                collection.EnsureIndex(x => x.IsDefault);
                var defaultPlayList = collection.FindOne(x => x.IsDefault);
                // With no playlist flagged as default, the one with the fixed Guid is reused or
                // created and then flagged. The returned Id stays correct because the Guid does
                // not change.
                if (defaultPlayList == null)
                {
                    defaultPlayList = collection.FindById(new Guid("7C160697-8B46-45F6-B500-90A31271B103")) ?? CreateNewPlayList(new Guid("7C160697-8B46-45F6-B500-90A31271B103"));
                    SetPlayListAsDefault(defaultPlayList.Id);
                }

                return defaultPlayList.Id;
            });
        }

        public void SetPlayListAsDefault(Guid playListId)
        {
            this.Migrate();

            var currentDefaultPlayList = LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<PlayListLiteEntity>("playlists");
                collection.EnsureIndex(x => x.IsDefault);
                return collection.FindOne(x => x.IsDefault);
            });

            // Already the default, so nothing is written.
            if (currentDefaultPlayList?.Id == playListId)
            {
                return;
            }

            // The old default is cleared before the new one is set, so this method never leaves
            // two playlists flagged.
            if (currentDefaultPlayList != null && currentDefaultPlayList.Id != playListId)
            {
                currentDefaultPlayList.IsDefault = false;
                LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").Update(currentDefaultPlayList));
            }

            // A missing id is created first and then upserted again with IsDefault true.
            var playList = LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").FindById(playListId)) ?? CreateNewPlayList(playListId);
            playList.IsDefault = true;
            LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").Upsert(playList));
        }

        public List<string> ReadPlayList(Guid playListId)
        {
            this.Migrate();

            // Reading an unknown id stores a new empty playlist as a side effect.
            var playList = LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").FindById(playListId)) ?? CreateNewPlayList(playListId);
            return playList.Files ?? new List<string>(0);
        }

        private void Migrate()
        {
            if (m_isMigrationFinished)
            {
                return;
            }

            if (!LiteDb.Default.CheckMigrationStatus("PlayList"))
            {
                // Collects only the FilePath column, in the order the SQLite table returns its
                // rows.
                var files = SQLite.RunAnyway(db => db.Table<PlayListEntity>().ToArray().Select(e => e.FilePath).ToList());
                if (files?.Count > 0)
                {
                    LiteDb.Default.Run(db =>
                        db.GetCollection<PlayListLiteEntity>("playlists").Upsert(new PlayListLiteEntity
                        {
                            Id = new Guid("7C160697-8B46-45F6-B500-90A31271B103"),
                            Name = "默认列表",
                            IsDefault = true,
                            CreateTime = DateTime.Now,
                            Files = files,
                        }));
                }

                LiteDb.Default.SetMigrationAsFinished("PlayList");
            }

            m_isMigrationFinished = true;
        }

        /// <summary>
        /// A null list returns before migrating. Paths are appended at the end and duplicates are
        /// kept.
        /// </summary>
        public void AddFilesToPlayList(Guid playListId, IEnumerable<string> filePathList)
        {
            if (filePathList == null)
            {
                return;
            }

            this.Migrate();

            var playList = LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").FindById(playListId)) ?? CreateNewPlayList(playListId);
            playList.Files ??= new List<string>();
            playList.Files.AddRange(filePathList);

            // Update works here because CreateNewPlayList has already stored any new playlist.
            LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").Update(playList));
        }

        public PlayListLiteEntity CreateNewPlayList()
        {
            this.Migrate();

            var playListId = Guid.NewGuid();
            return CreateNewPlayList(playListId);
        }

        private PlayListLiteEntity CreateNewPlayList(Guid playListId)
        {
            // The count is taken before the insert. With an empty collection, taken is 0, so the
            // playlist gets the first name and IsDefault true; with one playlist already stored,
            // it gets the other name and false.
            var taken = LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").Count());
            var playList = new PlayListLiteEntity
            {
                Id = playListId,
                Name = taken == 0 ? "默认列表" : "新建列表",
                IsDefault = taken == 0,
                CreateTime = DateTime.Now,
                Files = new List<string>(),
            };

            LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").Upsert(playList));
            return playList;
        }

        public void RenamePlayList(Guid playListId, string name)
        {
            this.Migrate();

            // An unknown id leaves the collection unchanged, and the name is stored as given.
            LiteDb.Default.Run(db =>
            {
                var playList = db.GetCollection<PlayListLiteEntity>("playlists").FindById(playListId);
                if (playList != null)
                {
                    playList.Name = name;
                    db.GetCollection<PlayListLiteEntity>("playlists").Update(playList);
                }
            });
        }

        public void SwapIndexes(Guid playListId, int index1, int index2)
        {
            this.Migrate();

            LiteDb.Default.Run(db =>
            {
                var playList = db.GetCollection<PlayListLiteEntity>("playlists").FindById(playListId);
                if (playList == null)
                {
                    return;
                }

                // Out-of-range indexes return without writing; equal indexes just write the list
                // back unchanged.
                if (index1 < 0 || index1 >= playList.Files.Count || index2 < 0 || index2 >= playList.Files.Count)
                {
                    return;
                }

                var temp = playList.Files[index1];
                playList.Files[index1] = playList.Files[index2];
                playList.Files[index2] = temp;
                db.GetCollection<PlayListLiteEntity>("playlists").Update(playList);
            });
        }

        public void SwapItems(Guid playlistId, string[] selectedFiles, string targetFile)
        {
            this.Migrate();

            LiteDb.Default.Run(db =>
            {
                var playlist = db.GetCollection<PlayListLiteEntity>("playlists").FindById(playlistId);
                if (playlist == null)
                {
                    return;
                }

                // Moves the selected files so they sit just before targetFile. With [a,b,c,d],
                // selected [d] and target b, removing d gives [a,b,c], b is at 1, and the result
                // is [a,d,b,c]. Remove drops only the first copy of each path.
                foreach (var file in selectedFiles)
                {
                    playlist.Files.Remove(file);
                }

                var targetIndex = playlist.Files.IndexOf(targetFile);
                // If the target was one of the selected files or is absent, it is no longer found,
                // so the selection goes to the end.
                if (targetIndex == -1)
                {
                    targetIndex = playlist.Files.Count;
                }

                playlist.Files.InsertRange(targetIndex, selectedFiles);
                db.GetCollection<PlayListLiteEntity>("playlists").Update(playlist);
            });
        }

        public void ClearPlayList(Guid playListId)
        {
            this.Migrate();

            // Unlike ReadPlayList, an unknown id here creates nothing.
            var playList = LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").FindById(playListId));
            if (playList == null)
            {
                return;
            }

            playList.Files?.Clear();
            LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").Update(playList));
        }

        public void RemoveFilesFromPlayList(Guid playListId, IEnumerable<string> filePathList)
        {
            this.Migrate();

            var playList = LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").FindById(playListId));
            if (playList?.Files == null)
            {
                return;
            }

            // The HashSet makes each membership test constant time, and RemoveAll drops every copy
            // of each listed path.
            var removed = new HashSet<string>(filePathList);
            playList.Files.RemoveAll(removed.Contains);
            LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").Update(playList));
        }

        public bool DeletePlayList(Guid playListId)
        {
            this.Migrate();

            // Returns true whether or not the id existed. If the default playlist is deleted, the
            // next GetDefaultPlayListId falls back to the fixed-Guid playlist.
            LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").Delete(playListId));
            return true ;
        }

        public List<PlayListLiteEntity> GetAllPlayList()
        {
            this.Migrate();

            // Oldest playlist first, by CreateTime.
            return LiteDb.Default.Run(db => db.GetCollection<PlayListLiteEntity>("playlists").FindAll().OrderBy(x => x.CreateTime).ToList());
        }
    }
}
