/*
 * Wraps a WPFMediaKit MediaUriElement (a DirectShow-based WPF control) behind the player-kernel,
 * event and screenshot interfaces. The expected order is Load* to store the source string, then
 * Initialize to build the element and pick a preferred filter, then GetUiElement to attach
 * handlers, set the source and start a 300 ms polling timer, and then Play. The timer is the only
 * source of time, position and lazily read duration updates; element events drive the state
 * changes. Dispose and Stop tear down the element and reset the cached duration, status and
 * seekability.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using WPFMediaKit.DirectShow.Controls;
using System.Threading.Tasks;
using WPFMediaKit.DirectShow.MediaPlayers;
using Zensatec.Player;
using Torlatro.Log;

namespace WpfMediaPlayer
{
    class WpfMediaPlayerKernel : IPlayerKernel, IDisposable, IEventBroker, ITakeScreenshot
    {
        /// <summary>
        /// Created by Initialize and cleared by Dispose; most members check it for null, so they
        /// become no-ops or return defaults once the kernel is disposed.
        /// </summary>
        private MediaUriElement _MediaElement;
        private string UriString;
        private double _AspectRatio;
        private Timer _Timer;
        /// <summary>
        /// Fraction of the duration played, normally from 0 to 1, written by the timer and by the
        /// Position setter.
        /// </summary>
        private float _Position;
        /// <summary>
        /// Volume on a 0–100 scale; it is kept here so a value set before the element exists is
        /// applied in GetUiElement.
        /// </summary>
        private int _Volume;
        /// <summary>
        /// Duration in milliseconds; 0 means not yet known, which is what triggers the lazy read in
        /// UpdateProgress.
        /// </summary>
        private long _MediaDuration;
        private double _SubtitleDelay;
        private double _AudioDelay;

        public void Dispose()
        {
            _Timer?.Dispose();

            // The field is cleared before the dispatcher call so the timer callback and other
            // members see null at once and stop touching an element that is closing.
            var mediaElement = _MediaElement;
            _MediaElement = null;
            if (mediaElement != null)
            {
                // Stop and Close run on the UI thread because the element is a WPF control; errors
                // from a half-opened graph are swallowed so teardown always finishes.
                DispatchHelper.Invoke(() =>
                {
                    try
                    {
                        mediaElement.Stop();
                        mediaElement.Close();
                    }
                    catch
                    {
                    }
                    mediaElement = null;
                }, DispatcherPriority.Normal);
            }

            UriString = string.Empty;
            _MediaDuration = 0L;
            // Status is reset without raising StateChanged, so after Stop listeners last saw
            // Stopped.
            Status = MediaStatus.NothingSpecial;
            Seekable = false;
        }

        public event EventHandler MediaEnded;

        protected virtual void OnMediaEnded()
        {
            EventHandler mediaEnded = this.MediaEnded;
            if (mediaEnded != null)
                mediaEnded(this, EventArgs.Empty);
        }

        public event EventHandler<MediaPlayerTimeChangedEventArgs> TimeChanged;

        protected virtual void OnTimeChanged(MediaPlayerTimeChangedEventArgs e)
        {
            EventHandler<MediaPlayerTimeChangedEventArgs> timeChanged = this.TimeChanged;
            if (timeChanged == null)
                return;
            timeChanged(this, e);
        }

        public event EventHandler<MediaPlayerPositionChangedEventArgs> PlayerPositionChanged;

        protected virtual void OnPlayerPositionChanged(MediaPlayerPositionChangedEventArgs e)
        {
            EventHandler<MediaPlayerPositionChangedEventArgs> positionChanged = this.PlayerPositionChanged;
            if (positionChanged != null)
                positionChanged(this, e);
        }

        public event EventHandler<MediaDurationChangedEventArgs> DurationChanged;

        protected virtual void OnDurationChanged(MediaDurationChangedEventArgs e)
        {
            EventHandler<MediaDurationChangedEventArgs> durationChanged = this.DurationChanged;
            if (durationChanged == null)
                return;
            durationChanged(this, e);
        }

        public event EventHandler<MediaStateChangedEventArgs> StateChanged;

        protected virtual void OnStateChanged(MediaStateChangedEventArgs e)
        {
            EventHandler<MediaStateChangedEventArgs> stateChanged = this.StateChanged;
            if (stateChanged == null)
                return;
            stateChanged(this, e);
        }

        public PlayerInitParameter InitializeParameter { get; } = new PlayerInitParameter();

        public void LoadMediaFile(string filePath)
        {
            UriString = filePath;
        }

        public void LoadNetworkStream(Uri uri)
        {
            UriString = uri.OriginalString;
        }

        public void LoadSubtitle(string subtitlePath)
        {
            // Needs Initialize to have run first, because it calls the element directly without a
            // null check.
            _MediaElement.SetExternalSubtitleFile(subtitlePath);
        }

        public bool Initialize()
        {
            // When called off the UI thread, the method re-runs itself through DispatchHelper and
            // reports true whatever that call does.
            if (!DispatchHelper.CheckAccess())
            {
                DispatchHelper.Invoke(() => Initialize(), DispatcherPriority.Normal);
                return true;
            }

            _MediaElement = new MediaUriElement()
            {
                VideoRenderer = VideoRendererType.EnhancedVideoRenderer,
                LoadedBehavior = MediaState.Manual,
                UnloadedBehavior = MediaState.Manual
            };

            // The list is cleared and at most one filter is added, checked in first, second, third
            // order; if no flag is set the list stays empty.
            var preferredFilters = _MediaElement.MediaUriPlayer.PreferredFilters;
            preferredFilters.Clear();
            if (InitializeParameter.UseFirstPreferredFilter)
            {
                preferredFilters.Add("PREFERRED_FILTER_1");
            }
            else if (InitializeParameter.UseSecondPreferredFilter)
            {
                preferredFilters.Add("PREFERRED_FILTER_2");
            }
            else if (InitializeParameter.UseThirdPreferredFilter)
            {
                preferredFilters.Add("PREFERRED_FILTER_3");
            }

            return true;
        }

        public Task<(bool, string)> EnsurePlayerStatus()
        {
            return Task.FromResult((true, string.Empty));
        }

        public FrameworkElement GetUiElement()
        {
            try
            {
                // BeginInit/EndInit group the handler wiring and source assignment so the element
                // applies them together; the Uri constructor throws if UriString is empty or not a
                // valid URI.
                _MediaElement.BeginInit();
                _MediaElement.Volume = _Volume / 100d;
                _MediaElement.Loaded += media_MediaLoaded;
                _MediaElement.MediaEnded += media_MediaEnded;
                _MediaElement.MediaFailed += media_MediaFailed;
                _MediaElement.Source = new Uri(UriString);
                _MediaElement.EndInit();
                // The timer fires immediately and then every 300 ms on a thread-pool thread;
                // OnTimerCallback does the filtering and marshaling.
                _Timer = new Timer(OnTimerCallback, null, TimeSpan.Zero, TimeSpan.FromMilliseconds(300));
            }
            catch
            {
                // Status is marked Error before the exception is rethrown to the caller; no
                // StateChanged event is raised here.
                Status = MediaStatus.Error;
                throw;
            }

            return _MediaElement;
        }

        private void media_MediaFailed(object sender, MediaFailedEventArgs e)
        {
            Logger.Info(string.Concat("[Notice] 播放失败。\r\n发生错误的播放三方库：Midcore\r\n错误信息：", e.Message));

            Status = MediaStatus.Error;

            OnStateChanged(new MediaStateChangedEventArgs(this.Status));
        }

        private void OnTimerCallback(object state)
        {
            if (_MediaElement == null)
            {
                return;
            }

            // Only Playing triggers an update, so paused, stopped or ended media produce no time
            // or position events.
            if (this.Status != MediaStatus.Playing)
            {
                return;
            }

            DispatchHelper.Invoke(new Action(UpdateProgress), DispatcherPriority.Normal);
        }

        private void UpdateProgress()
        {
            if (_MediaElement == null)
            {
                return;
            }

            // Duration is read lazily from the timer because it is zero until the graph has opened
            // the media. Once a nonzero value is stored it is not re-read until Dispose resets it.
            if (_MediaDuration == 0L)
            {
                // DirectShow reports times in 100-nanosecond units, so dividing by 10000 gives
                // milliseconds, e.g. 600,000,000 becomes 60,000 ms.
                var duration = _MediaElement.MediaDuration / 10000L;
                if (duration != 0L)
                {
                    _MediaDuration = duration;
                    OnDurationChanged(new MediaDurationChangedEventArgs(_MediaDuration));
                }
            }

            var position = _MediaElement.MediaPosition / 10000L;
            OnTimeChanged(new MediaPlayerTimeChangedEventArgs(position));
            // Fraction of the track played, e.g. position 30,000 ms over duration 60,000 ms gives
            // 0.5.
            _Position = Convert.ToSingle(position) / _MediaDuration;
            OnPlayerPositionChanged(new MediaPlayerPositionChangedEventArgs(_Position));
        }

        private void media_MediaLoaded(object sender, EventArgs e)
        {
            Seekable = true;

            // Sends the duration stored so far, which is still 0 unless the timer has already read
            // it; the real value follows from UpdateProgress.
            OnDurationChanged(new MediaDurationChangedEventArgs(_MediaDuration));
            // Loading is treated as the start of playback, which also lets the timer begin
            // reporting progress.
            Status = MediaStatus.Playing;
            OnStateChanged(new MediaStateChangedEventArgs(this.Status));
        }

        private void media_MediaEnded(object sender, EventArgs e)
        {
            Seekable = false;
            Status = MediaStatus.Ended;

            OnStateChanged(new MediaStateChangedEventArgs(this.Status));
            // StateChanged with Ended is raised before MediaEnded, so listeners to both see the
            // state first.
            OnMediaEnded();
        }

        public void Play()
        {
            if (_MediaElement == null)
                return;

            _MediaElement.Play();
            Status = MediaStatus.Playing;

            OnStateChanged(new MediaStateChangedEventArgs(this.Status));
        }

        public void Pause()
        {
            _MediaElement?.Pause();
            // Status becomes Paused and the event fires even when no element exists.
            Status = MediaStatus.Paused;

            OnStateChanged(new MediaStateChangedEventArgs(this.Status));
        }

        public void Stop()
        {
            Status = MediaStatus.Stopped;

            OnStateChanged(new MediaStateChangedEventArgs(this.Status));
            // Stop ends the session rather than rewinding: after it, Initialize and GetUiElement
            // are needed again before playing.
            Dispose();
        }

        public void SetAspectRatio(double ratio)
        {
            // Only stored in the field; the element is not told about it here.
            _AspectRatio = ratio;
        }

        public bool SupportLoadSubtitle => true;

        public List<TrackInfo> GetSubtitleList()
        {
            var result = new List<TrackInfo>();
            if (this._MediaElement == null)
            {
                return result;
            }
            try
            {
                var subtitles = this._MediaElement.MediaUriPlayer.GetSubtitles();
                for (var i = 0; i < subtitles.Count; i++)
                {
                    var item = subtitles[i];
                    // Ids are zero-based list indices, so they line up with SetSubtitleStreamIndex
                    // if the player lists streams in that order; if reading fails partway the
                    // entries added so far are returned.
                    result.Add(new TrackInfo() { Id = i, Name = item });
                }
            }
            catch (System.Exception)
            {
            }
            return result;
        }

        #region 字幕轨控制
        public int SubtitleId
        {
            get
            {
                int reValue;
                try
                {
                    MediaUriElement subtitleTrack = this._MediaElement;
                    // -1 means no element or a failed read.
                    reValue = subtitleTrack == null ? -1 : subtitleTrack.SubtitleStreamIndex;
                }
                catch
                {
                    reValue = -1;
                }
                return reValue;
            }
            set
            {
                _MediaElement?.SetSubtitleStreamIndex(value);
            }
        }
        #endregion

        public float Position
        {
            get => _Position;
            set
            {
                // Seeking is ignored until MediaLoaded has set Seekable, and again after the media
                // ends.
                if (!this.Seekable)
                    return;
                if (_MediaElement == null)
                    return;
                _Position = value;
                // Turns the fraction back into 100-nanosecond units: 0.5 × 60,000 ms × 10000 =
                // 300,000,000.
                _MediaElement.MediaPosition = (long)(_Position * _MediaDuration * 10000f);
            }
        }

        public int Volume
        {
            get
            {
                if (_MediaElement != null)
                    _Volume = Convert.ToInt32(_MediaElement.Volume * 100d);
                return _Volume;
            }
            set
            {
                _Volume = value;
                if (this._MediaElement == null)
                    return;
                // Scales 0–100 to the element's 0–1 range, e.g. 40 becomes 0.4.
                _MediaElement.Volume = _Volume / 100d;
            }
        }

        public long VideoDuration
        {
            get
            {
                if (this._MediaElement == null)
                    return 0;
                // Milliseconds, and 0 until the timer has read the duration.
                return _MediaDuration;
            }
        }

        /// <summary>
        /// Throws if called before Initialize or after Dispose, since the element is used without a
        /// null check.
        /// </summary>
        public System.Drawing.Size VideoSize => new System.Drawing.Size(_MediaElement.NaturalVideoWidth, _MediaElement.NaturalVideoHeight);

        public MediaStatus Status { get; private set; }

        public bool Seekable { get; private set; }

        public bool Pausable => this._MediaElement != null;

        public double SubtitleDelay
        {
            get => _SubtitleDelay;
            set
            {
                _SubtitleDelay = value;
            }
        }

        public double AudioDelay
        {
            get => _AudioDelay;
            set
            {
                _AudioDelay = value;
            }
        }

        public float PlaybackRate
        {
            // Like the setter, this needs a live element; it has no null check.
            get => (float)_MediaElement.SpeedRatio;
            set
            {
                var result = value;
                // Clamps the rate to between 0.3 and 4, e.g. 5 becomes 4 and 0.1 becomes 0.3.
                if (result > 4)
                    result = 4;
                if (result < 0.3)
                    result = 0.3f;
                _MediaElement.SpeedRatio = result;
            }
        }

        /// <summary>
        /// Both track indices are fixed at 1 and setting them does nothing, which matches the
        /// single entry with Id 1 from GetAudioTrackList.
        /// </summary>
        public int VideoTrackIndex { get => 1; set { } }

        public int AudioTrackIndex { get => 1; set { } }

        public BalanceMode Balance
        {
            get
            {
                if (this._MediaElement == null)
                    return BalanceMode.Full;
                // Anything between -0.5 and 0.5, including a partial pan such as 0.3, reads back
                // as Full.
                if (_MediaElement.Balance < -0.5)
                    return BalanceMode.Left;
                if (_MediaElement.Balance > 0.5)
                    return BalanceMode.Right;
                return BalanceMode.Full;
            }
            set
            {
                if (this._MediaElement == null)
                    return;
                switch (value)
                {
                    case BalanceMode.Full:
                        _MediaElement.Balance = 0;
                        break;
                    case BalanceMode.Left:
                        _MediaElement.Balance = -1;
                        break;
                    case BalanceMode.Right:
                        _MediaElement.Balance = 1;
                        break;
                    // Unknown modes fall back to centered balance, the same as Full.
                    default:
                        _MediaElement.Balance = 0;
                        break;
                }
            }
        }

        public List<TrackInfo> GetAudioTrackList()
        {
            List<TrackInfo> audios = new List<TrackInfo>(1);
            audios.Add(new TrackInfo() { Id = 1, Name = "默认轨道" });
            return audios;
        }

        public void NextFrame()
        {
            var mediaElementPlayer = this._MediaElement?.Player;
            if (mediaElementPlayer == null)
            {
                return;
            }

            // Stepping runs on the player's own dispatcher thread rather than the WPF UI thread,
            // and the call waits until the step finishes.
            mediaElementPlayer.Dispatcher.Invoke(new Action(StepOneFrame));
        }

        private void StepOneFrame()
        {
            // Checked again because the element may have been disposed between NextFrame and this
            // call running on the player thread.
            var mediaElementPlayer = this._MediaElement?.Player;
            if (mediaElementPlayer == null)
            {
                return;
            }

            mediaElementPlayer.StepForward(1);
        }

        public bool TakeScreenShot(string path)
        {
            if (_MediaElement == null)
                return false;

            bool result;
            try
            {
                _MediaElement.SnapShot(path);
                // Success means the file exists after the call, so a snapshot call that writes
                // nothing reports false without throwing.
                result = File.Exists(path);
            }
            catch (Exception ex)
            {
                // Errors are logged and turned into false rather than passed to the caller.
                Logger.Error(ex);
                result = false;
            }
            return result;
        }
    }
}
