/*
 * Describes a library worker whose stages are switched on and off by boolean properties. It starts
 * over the whole library or over a given list of file paths. Events report added and deleted
 * videos, changed properties and completion.
 */
using System;

namespace Zensatec.ClientModel
{
    public interface ILibraryBackgroundWorker
    {
        event EventHandler WorkerFinished;
        event EventHandler<VideoUpdatedEventArgs> VideoAdded;
        event EventHandler<VideoUpdatedEventArgs> VideoDeleted;
        event EventHandler<VideoUpdatedEventArgs> VideoPropertyChanged;
        bool ProcessFile { get; set; }
        bool ProcessMatch { get; set; }
        bool ProcessThumbnail { get; set; }
        bool ProcessMatchPreferCache { get; set; }
        bool ProcessMatchForceRefresh { get; set; }
        void Start();
        void StartFiles(string[] filePaths);
    }
}
