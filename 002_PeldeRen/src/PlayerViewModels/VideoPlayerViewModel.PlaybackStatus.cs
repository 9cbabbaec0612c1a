/*
 * Moves player status, duration and progress updates onto the UI thread, and handles what happens
 * when playback ends. Each setter queues its change with BeginInvokeOnUiThread at Normal priority,
 * so the property changes after the call returns. WaitUntilPlayingAsync checks the player's status
 * every 100 ms until it is playing or has stopped. When playback ends, the recent play is saved
 * first if asked, and then the UI thread decides whether to reload the file or advance the
 * playlist.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using App.UiDispatch;
using Zensatec.ClientModel;
using Zensatec.Player;

namespace PlayerViewModels
{
    partial class VideoPlayerViewModel
    {
        /// <summary>
        /// Returns true on Playing and false on Error, Ended or Stopped; any other status keeps it
        /// looping with no time limit.
        /// </summary>
        public async Task<bool> WaitUntilPlayingAsync()
        {
            while (true)
            {
                if (mediaPlayer.Status == MediaStatus.Playing)
                {
                    return true;
                }

                if (mediaPlayer.Status == MediaStatus.Error
                    || mediaPlayer.Status == MediaStatus.Ended
                    || mediaPlayer.Status == MediaStatus.Stopped)
                {
                    return false;
                }

                await Task.Delay(TimeSpan.FromMilliseconds(100));
            }
        }

        private void UpdateStatus(MediaStatus status)
        {
            Action action;
            // The storyboard only runs while playing; every other status pauses it.
            if (status == MediaStatus.Playing)
            {
                action = () =>
                {
                    CurrentState = MediaStatus.Playing;
                    story.Begin();
                };
            }
            else
            {
                action = () =>
                {
                    // The lambda captures status, so the UI thread applies the passed value, not
                    // the player's later state.
                    CurrentState = status;
                    story.Pause();
                };
            }
            DispatcherInvoker.BeginInvokeOnUiThread(action, DispatcherPriority.Normal);
        }

        public void UpdateTotalTime(TimeSpan newTime)
        {
            DispatcherInvoker.BeginInvokeOnUiThread(new Action(() =>
            {
                TotalTime = newTime;
            }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// As async void, callers cannot await it, and an exception from SaveRecentPlay does not
        /// reach the caller.
        /// </summary>
        public async void HandlePlaybackEnded(bool loadNext)
        {
            if (loadNext)
            {
                await SaveRecentPlay(null);
            }

            DispatcherInvoker.BeginInvokeOnUiThread(new Action(async () =>
            {
                RefreshMediaInfo();
                if (!loadNext)
                {
                    return;
                }

                // Each check returns early, so the playlist advances only with no CurrentUri and a
                // loop mode other than Single or file-based SingleLoop.
                if (context.CurrentUri != null)
                {
                    return;
                }

                if (playListManager.LoopMode == LoopMode.Single)
                {
                    return;
                }

                // SingleLoop on a file reloads the same path instead of advancing.
                if (playListManager.LoopMode == LoopMode.SingleLoop && context.GetLoadType() == LoadType.File)
                {
                    await frameHelper.LoadFile(context.CurrentFile.FilePath);
                    return;
                }

                UpdatePlaylist();
            }), DispatcherPriority.Normal);
        }

        public void UpdateProgress(float newPosition)
        {
            DispatcherInvoker.BeginInvokeOnUiThread(new Action(() =>
            {
                Progress = newPosition;
            }), DispatcherPriority.Normal);
        }
    }
}
