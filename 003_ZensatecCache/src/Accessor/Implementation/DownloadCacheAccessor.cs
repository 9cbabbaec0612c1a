/*
 * Stores download data in the shared LiteDB database reached through LiteDb.Default. Named filter
 * rule lists go in "downloadfilters", peer ban records in "peerbannedhistory" and download task
 * documents in "downloadtasks". The four filter kinds ("peerid", "custom", "autoban", "shared")
 * each pass a fixed name to the private GetFilters, UpdateFilters and DeleteFilters helpers, so
 * one document per name holds that kind's rules. Every operation runs synchronously inside
 * LiteDb.Default.Run, so once that database is closed, reads yield the type's default and writes
 * do nothing.
 */
using Zensatec.Cache.LiteEntity;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zensatec.Cache.Accessor.Implementation
{
    public class DownloadCacheAccessor : IDownloadCacheAccessor
    {
        /// <summary>
        /// Finds the single document whose FilterName matches and returns its Rules. When no
        /// document exists it returns a new empty list, but after LiteDb.Default is closed Run
        /// yields null instead.
        /// </summary>
        private List<string> GetFilters(string filterName)
        {
            return LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<DownloadFilterLiteEntity>("downloadfilters");
                collection.EnsureIndex(x => x.FilterName);
                var item = collection.FindOne(x => x.FilterName == filterName);
                return item?.Rules ?? new List<string>();
            });
        }

        /// <summary>
        /// Works as an upsert by name: the first call for a name inserts a document with a new
        /// ObjectId, and later calls replace Rules and refresh LastUpdate on the existing document,
        /// so GetFilters for that name then returns the stored list.
        /// </summary>
        private void UpdateFilters(string filterName, List<string> filters)
        {
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<DownloadFilterLiteEntity>("downloadfilters");
                collection.EnsureIndex(x => x.FilterName);
                var item = collection.FindOne(x => x.FilterName == filterName);
                if (item == null)
                {
                    item = new DownloadFilterLiteEntity()
                    {
                        Id = ObjectId.NewObjectId(),
                        FilterName = filterName,
                        Rules = filters,
                        LastUpdate = DateTime.Now
                    };

                    collection.Insert(item);
                }
                else
                {
                    item.Rules = filters;
                    // LastUpdate is local time, and it is the value that
                    // GetSharedFiltersLastUpdateTime reports for the "shared" entry.
                    item.LastUpdate = DateTime.Now;
                    collection.Update(item);
                }
            });
        }
        private void DeleteFilters(string filterName)
        {
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<DownloadFilterLiteEntity>("downloadfilters");
                collection.EnsureIndex(x => x.FilterName);
                // DeleteMany removes every document with this name, so a later GetFilters returns
                // an empty list and, for "shared", the last-update time falls back to
                // DateTime.MinValue.
                collection.DeleteMany(x => x.FilterName == filterName);
            });
        }

        public List<string> GetPeerIdFilters()
        {
            return GetFilters("peerid");
        }
        public List<string> GetCustomFilters()
        {
            return GetFilters("custom");
        }
        public List<string> GetAutoBanFilters()
        {
            return GetFilters("autoban");
        }
        public List<string> GetSharedFilters()
        {
            return GetFilters("shared");
        }
        /// <summary>
        /// Reads only the "shared" entry's timestamp. With no such entry, for example straight
        /// after DeleteSharedFilters, or after the database is closed, the result is
        /// DateTime.MinValue.
        /// </summary>
        public DateTime GetSharedFiltersLastUpdateTime()
        {
            return LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<DownloadFilterLiteEntity>("downloadfilters");
                collection.EnsureIndex(x => x.FilterName);
                var item = collection.FindOne(x => x.FilterName == "shared");
                return item?.LastUpdate ?? DateTime.MinValue;
            });
        }
        public void UpdatePeerIdFilters(List<string> filters)
        {
            UpdateFilters("peerid", filters);
        }
        public void UpdateCustomFilters(List<string> filters)
        {
            UpdateFilters("custom", filters);
        }
        public void UpdateAutoBanFilters(List<string> filters)
        {
            UpdateFilters("autoban", filters);
        }
        public void UpdateSharedFilters(List<string> filters)
        {
            UpdateFilters("shared", filters);
        }
        public void DeleteSharedFilters()
        {
            DeleteFilters("shared");
        }

        /// <summary>
        /// Each call inserts a new record with a fresh ObjectId, so repeated bans of the same peer
        /// pile up as separate rows.
        /// </summary>
        public void AddPeerBannedHistory(string reason, string peerId, string ip, string uri, DateTime banTime, string taskName)
        {
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<PeerBannedHistoryLiteEntity>("peerbannedhistory");
                collection.EnsureIndex(x => x.BanTime);
                collection.Insert(new PeerBannedHistoryLiteEntity()
                {
                    Id = ObjectId.NewObjectId(),
                    Reason = reason,
                    PeerId = peerId,
                    Ip = ip,
                    Uri = uri,
                    TaskName = taskName,
                    BanTime = banTime
                });
            });
        }
        public void ClearPeerBannedHistory(DateTime before)
        {
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<PeerBannedHistoryLiteEntity>("peerbannedhistory");
                collection.EnsureIndex(x => x.BanTime);
                // The comparison is strict, so a record whose BanTime equals before is kept.
                collection.DeleteMany(x => x.BanTime < before);
            });
        }
        public List<PeerBannedHistoryLiteEntity> GetAllPeerBannedHistory()
        {
            return LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<PeerBannedHistoryLiteEntity>("peerbannedhistory");
                collection.EnsureIndex(x => x.BanTime);
                // FindAll applies no BanTime filter or ordering; the whole collection is read into
                // a list.
                return collection.FindAll().ToList();
            });
        }
        public int GetPeerBannedHistoryCount()
        {
            return LiteDb.Default.Run(db =>
            {
                // Counts every record; after the database is closed Run yields 0.
                return db.GetCollection<PeerBannedHistoryLiteEntity>("peerbannedhistory").Count();
            });
        }
        public List<DownloadTaskLiteEntity> GetAllDownloadTasks()
        {
            return LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<DownloadTaskLiteEntity>("downloadtasks");
                return collection.FindAll().ToList();
            });
        }
        public void UpsertDownloadTask(DownloadTaskLiteEntity task)
        {
            // Tasks without a usable Id are skipped without error; otherwise Upsert inserts the
            // task or replaces the stored document with the same Id.
            if (task == null || string.IsNullOrWhiteSpace(task.Id))
            {
                return;
            }

            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<DownloadTaskLiteEntity>("downloadtasks");
                collection.Upsert(task);
            });
        }
        public void UpsertDownloadTasks(List<DownloadTaskLiteEntity> tasks)
        {
            // A null or empty list returns before touching the database; otherwise Upsert inserts
            // or replaces each task by its Id, and the returned count is discarded.
            if (tasks == null || tasks.Count == 0)
            {
                return;
            }

            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<DownloadTaskLiteEntity>("downloadtasks");
                collection.Upsert(tasks);
            });
        }
        public void DeleteDownloadTask(string id)
        {
            // Blank ids are ignored, and an id that is not stored is not an error either, since
            // Delete then returns false, which is discarded here.
            if (string.IsNullOrWhiteSpace(id))
            {
                return;
            }

            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<DownloadTaskLiteEntity>("downloadtasks");
                collection.Delete(id);
            });
        }
    }
}
