/*
 * Contract for download-related state. Four separate string filter lists (peer id, custom,
 * auto-ban and shared) are each read and written as a whole list. A log of banned peers records
 * the reason, peer id, address, URI, time and task name, and saved download tasks are upserted and
 * deleted by id. Shared filters also carry a last-update time and can be deleted outright, and
 * banned-peer history is trimmed by a cutoff time.
 */
using System;
using System.Collections.Generic;
using Zensatec.Cache.LiteEntity;

namespace Zensatec.Cache.Accessor
{
    public interface IDownloadCacheAccessor
    {
        List<string> GetPeerIdFilters();
        List<string> GetCustomFilters();
        List<string> GetAutoBanFilters();
        List<string> GetSharedFilters();
        DateTime GetSharedFiltersLastUpdateTime();
        void UpdatePeerIdFilters(List<string> filters);
        void UpdateCustomFilters(List<string> filters);
        void UpdateAutoBanFilters(List<string> filters);
        void UpdateSharedFilters(List<string> filters);
        void AddPeerBannedHistory(string reason, string peerId, string ip, string uri, DateTime banTime, string taskName);
        void DeleteSharedFilters();
        void ClearPeerBannedHistory(DateTime before);
        List<PeerBannedHistoryLiteEntity> GetAllPeerBannedHistory();
        int GetPeerBannedHistoryCount();
        List<DownloadTaskLiteEntity> GetAllDownloadTasks();
        void UpsertDownloadTask(DownloadTaskLiteEntity task);
        void UpsertDownloadTasks(List<DownloadTaskLiteEntity> tasks);
        void DeleteDownloadTask(string id);
    }
}
