/*
 * Keeps the player view model's position, seek controls and bindable properties in step with the
 * media player. Time events update a cached position and push it to the engine tied to story and,
 * when a media source exists, to that source, then queue RefreshTime on the UI thread. Position
 * events are clamped to 0..1 and applied through a small state object queued on the UI thread.
 * Rewind and Forward turn configured millisecond steps into a fraction of the media length and
 * pass the result to SyncProgress. Property setters store the value and raise change notification
 * with a name read from the string resources.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using App.Notifications;
using App.UiDispatch;
using Zensatec.Configuration;
using Zensatec.Player;
using PeldeRen.Client.Player;
using Torlatro.Injection.ModernUI;

namespace PlayerViewModels
{
    internal partial class VideoPlayerViewModel : InjectedNotifyPropertyChanged, IDisposable, IVideoPlayerViewModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTimeChanged(object sender, Zensatec.Player.MediaPlayerTimeChangedEventArgs e)
        {
            // Without a media source the event time is the only clock, so a failure while reading
            // it resets the position to zero instead of letting the handler throw.
            if (mediaSource == null)
            {
                try
                {
                    cachedPosition = ToTimeSpan(GetEventTime(e));
                }
                catch
                {
                    cachedPosition = new TimeSpan(0, 0, 0);
                }
                SetEngineTime(story, (float)cachedPosition.TotalSeconds);
                // BeginInvokeOnUiThread queues the refresh and returns at once, so the handler
                // does not wait for the UI update.
                DispatcherInvoker.BeginInvokeOnUiThread(new Action(RefreshTime), DispatcherPriority.Normal);
                return;
            }

            // Event times of 1000 or less are not trusted: the source's own time is used and the
            // source is left unchanged. Above that, the event time wins and is written back to the
            // source. For example, an event time of 500 keeps the source time, while 5000 sets
            // both the cache and the source to 5000.
            if (GetEventTime(e) <= 1000L)
            {
                cachedPosition = ToTimeSpan(GetSourceTime(mediaSource));
            }
            else
            {
                cachedPosition = ToTimeSpan(GetEventTime(e));
                SetSourceTime(mediaSource, GetEventTime(e));
            }
            // The engine takes the position as float seconds, so both branches convert the cached
            // TimeSpan the same way.
            SetEngineTime(story, (float)cachedPosition.TotalSeconds);
            DispatcherInvoker.BeginInvokeOnUiThread(new Action(RefreshTime), DispatcherPriority.Normal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPositionChanged(object sender, Zensatec.Player.MediaPlayerPositionChangedEventArgs e)
        {
            // The state object captures this view model and the position read now, so the queued
            // ApplyProgress uses this event's value even if more events arrive before it runs.
            var positionState = new PositionChangeState();
            positionState.viewModel = this;
            positionState.newPosition = GetEventPosition(e);
            // Clamps the fraction to the 0..1 range: 1.2 becomes 1 and -0.1 becomes 0.
            if (positionState.newPosition > 1f)
            {
                positionState.newPosition = 1f;
            }
            if (positionState.newPosition < 0f)
            {
                positionState.newPosition = 0f;
            }
            DispatcherInvoker.BeginInvokeOnUiThread(new Action(positionState.ApplyProgress), DispatcherPriority.Normal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Rewind(bool largeRewind = false)
        {
            if (mediaPlayer == null)
            {
                return;
            }
            float position = GetPlayerPosition(mediaPlayer);
            // The step size comes from the shortcut-key config, with a separate value for the
            // large rewind.
            int milliseconds = largeRewind ? GlobalConfig.ShortcutKey.Config.LargeRewindMilliseconds : GlobalConfig.ShortcutKey.Config.RewindMilliseconds;
            long length = GetPlayerLength(mediaPlayer);
            // With a zero length the position is left as it is; otherwise the step is turned into
            // a fraction of the length. For a length of 120000 and a step of 5000, a position of
            // 0.5 becomes about 0.4583.
            if (length != 0L)
            {
                position -= milliseconds / (float)length;
            }
            // Only the lower bound is clamped here, because subtracting can only push the value
            // below zero.
            if (position < 0f)
            {
                position = 0f;
            }
            SyncProgress(position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Forward(bool largeForward = false)
        {
            if (mediaPlayer == null)
            {
                return;
            }
            float position = GetPlayerPosition(mediaPlayer);
            // Mirrors Rewind: the configured step is added as a fraction of the length, and a
            // position of 0.98 plus a 0.05 step is clamped to 1.
            int milliseconds = largeForward ? GlobalConfig.ShortcutKey.Config.LargeForwardMilliseconds : GlobalConfig.ShortcutKey.Config.ForwardMilliseconds;
            long length = GetPlayerLength(mediaPlayer);
            if (length != 0L)
            {
                position += milliseconds / (float)length;
            }
            if (position > 1f)
            {
                position = 1f;
            }
            SyncProgress(position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Task SeekAsync(float time)
        {
            // Forwards the seek target unchanged to SeekToTimeAsync and returns its task without
            // awaiting it.
            return SeekToTimeAsync(time);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Task SaveRecentPlay(object a = null)
        {
            // The argument is ignored; the returned task comes from UpdateRecentPlayAsync.
            return UpdateRecentPlayAsync();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PlayOrReload(object from = null)
        {
            // Passes the caller's argument straight to PlayerView_EventMediaLoaded.
            PlayerView_EventMediaLoaded(from);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PauseOrClose(object from = null)
        {
            // Forwards to CloseVideo with the same argument, whatever the current playback state.
            CloseVideo(from);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StopVideo()
        {
            // Reads the field once, so the null check and the stop call use the same reference.
            var player = mediaPlayer;
            if (player != null)
            {
                StopPlayer(player);
            }
            // EndPlayback runs even when there is no player to stop.
            EndPlayback(false);
        }

        public double Progress
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return progress; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The stored value is not compared first, so every set raises a notification, even
                // when the value is the same.
                progress = value;
                OnPropertyChanged(Resources2.StringResources.GetString(9068));
            }
        }

        public TimeSpan CurrentTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return currentTime; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                currentTime = value;
                OnPropertyChanged(Resources2.StringResources.GetString(21712));
            }
        }

        public TimeSpan TotalTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return totalTime; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                totalTime = value;
                OnPropertyChanged(Resources2.StringResources.GetString(21738));
            }
        }

        public string CurrentMatchName
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return currentMatchName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                currentMatchName = value;
                OnPropertyChanged(Resources2.StringResources.GetString(21760));
            }
        }

        public int Volume
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return volume; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Order of steps: store, notify, push to the player if one exists, rebuild
                // VolumeText, then write to the video config and save it. Every assignment saves
                // the config, including repeated values.
                volume = value;
                OnPropertyChanged(Resources2.StringResources.GetString(21796));
                if (mediaPlayer != null)
                {
                    SetPlayerVolume(mediaPlayer, volume);
                }
                // VolumeText goes through its own setter, so it raises its own change
                // notification.
                VolumeText = FormatString(Resources2.StringResources.GetString(21812), volume.ToString());
                GlobalConfig.Video.Config.Volume = volume;
                SaveConfig(GlobalConfig.Video);
            }
        }

        public string VolumeText
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return volumeText; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                volumeText = value;
                OnPropertyChanged(Resources2.StringResources.GetString(21822));
            }
        }

        public double PreviewBarHeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return previewBarHeight; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                previewBarHeight = value;
                OnPropertyChanged(Resources2.StringResources.GetString(21846));
            }
        }

        public MediaStatus CurrentState
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return currentState; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                currentState = value;
                OnPropertyChanged(Resources2.StringResources.GetString(21882));
                // IsPlaying is derived here, so any state other than Playing sets it to false and
                // raises its notification.
                IsPlaying = currentState == MediaStatus.Playing;
            }
        }

        public bool IsSeekMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return isSeekMode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                isSeekMode = value;
                OnPropertyChanged(Resources2.StringResources.GetString(21910));
            }
        }

        public bool IsSending
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return isSending; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                isSending = value;
                OnPropertyChanged(Resources2.StringResources.GetString(21934));
            }
        }

        public bool IsCommentOn
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return isCommentOn; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                isCommentOn = value;
                OnPropertyChanged(Resources2.StringResources.GetString(21956));
            }
        }

        public bool IsInFullScreen
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return isInFullScreen; }
            // Unlike the other properties, this setter raises no change notification, so bindings
            // are not told when it changes.
            [MethodImpl(MethodImplOptions.NoInlining)] set { isInFullScreen = value; }
        }

        public string InputingComment
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return inputingComment; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                inputingComment = value;
                OnPropertyChanged(Resources2.StringResources.GetString(21982));
            }
        }

        public bool IsPlaying
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return isPlaying; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                isPlaying = value;
                OnPropertyChanged(Resources2.StringResources.GetString(22016));
            }
        }

        public ObservableCollection<NotificationItem> SystemTipsCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return systemTipsCollection; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Replacing the collection notifies bindings; changes inside the collection are
                // reported by the ObservableCollection itself.
                systemTipsCollection = value;
                OnPropertyChanged(Resources2.StringResources.GetString(22038));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAppearanceRefreshed(object sender, Zensatec.Configuration.ConfigurationRefreshedEventArgs<Zensatec.Configuration.AppearanceSettings> e)
        {
            // Copies the refreshed preview bar height from the global appearance config, and the
            // setter raises the change notification.
            PreviewBarHeight = GlobalConfig.Appearance.Config.PreviewBarHeight;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Task SetVolumeAsync(int volumeValue)
        {
            // Returns ChangeVolume's task directly, without awaiting it.
            return ChangeVolume(volumeValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Task ShiftPositionAsync(float shift)
        {
            // The shift value is passed unchanged to SetValue.
            return SetValue(shift);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleasePlayer()
        {
            // Releases the engine tied to story; the media player itself is not touched here.
            ReleaseEngine(story);
        }
    }
}
