/*
 * Steps playback to the next or previous playlist item when the current load is a local file. Each
 * step records the recent play, asks the playlist manager for the neighbour of the current file
 * path, and loads it through the frame helper.
 */
using System;
using Zensatec.ClientModel;
using PeldeRen.Client.Player;
using Torlatro.Injection.ModernUI;

namespace PlayerViewModels
{
    internal partial class VideoPlayerViewModel : InjectedNotifyPropertyChanged, IDisposable, IVideoPlayerViewModel
    {
        /// <summary>
        /// Does nothing unless the current load is a local file, as the play list's items are.
        /// </summary>
        private async void UpdatePlaylist()
        {
            var loadType = context.GetLoadType();
            if (loadType != LoadType.File) return;

            // Awaited before the lookup and load, so it runs while context.CurrentFile is still
            // the file being left.
            await SaveRecentPlay(null);

            var nextFile = await playListManager.GetNextItem(context.CurrentFile.FilePath);

            // An empty or whitespace result means there is no neighbour, and the current file
            // stays loaded.
            if (string.IsNullOrWhiteSpace(nextFile)) return;

            // Skips reloading when the manager returns the current path itself.
            if (nextFile != context.CurrentFile.FilePath)
            {
                await frameHelper.LoadFile(nextFile);
            }
        }

        private async void UpdatePlaylistPrev()
        {
            var loadType = context.GetLoadType();
            if (loadType != LoadType.File) return;

            await SaveRecentPlay(null);

            var prevFile = await playListManager.GetPreviousItem(context.CurrentFile.FilePath);

            if (string.IsNullOrWhiteSpace(prevFile)) return;

            // Unlike the next step, this has no same-path check, so a previous item equal to the
            // current path is loaded again.
            await frameHelper.LoadFile(prevFile);
        }
    }
}
