/*
 * Simulates a media player kernel that plays nothing. Loading any file or stream starts a timer
 * that counts up in 500 ms steps and reports the count through TimeChanged until VideoDuration is
 * reached; then it stops and shows a notice. Play only announces the duration and the Playing
 * state. Stop raises the state change and MediaEnded before Dispose clears the timer and counter.
 * The derived kernel shortens the run by overriding VideoDuration.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Zensatec.Player.TransparentPlayer;

namespace Zensatec.Player.TransparentPlayer
{
    public class TransparentPlayerKernel : IPlayerKernel
    {
        #region Private Context

        private readonly PlayerInitParameter _initParam = new PlayerInitParameter();
        /// <summary>
        /// Created by either load method and set to null by Dispose; Play treats null as nothing
        /// loaded.
        /// </summary>
        private Timer _trailTimer;
        /// <summary>
        /// Milliseconds counted so far; Dispose resets it to 0, so a new load counts from zero.
        /// </summary>
        private int _trailTime;

        #endregion

        #region Event Manager

        public event EventHandler MediaEnded;
        public event EventHandler<MediaPlayerTimeChangedEventArgs> TimeChanged;
        public event EventHandler<MediaPlayerPositionChangedEventArgs> PlayerPositionChanged;
        public event EventHandler<MediaDurationChangedEventArgs> DurationChanged;
        public event EventHandler<MediaStateChangedEventArgs> StateChanged;

        #endregion

        public PlayerInitParameter InitializeParameter
        {
            get { return _initParam; }
        }

        public void Dispose()
        {
            if (_trailTimer != null)
            {
                // Passing Timeout.Infinite for both arguments suspends the timer, so no further
                // callbacks run.
                _trailTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            _trailTimer = null;
            _trailTime = 0;
        }

        public void LoadMediaFile(string filePath)
        {
            // A due time of 0 means counting starts at load, not at Play; the path is not read.
            _trailTimer = new Timer(OnTrailTimer, null, 0, 500);
        }

        /// <summary>
        /// Runs on a thread-pool thread, so TimeChanged, the events Stop raises, and the message
        /// box all come from that thread.
        /// </summary>
        private void OnTrailTimer(object state)
        {
            _trailTime += 500;
            // With the 15-minute duration, tick 1800 makes the count 900000, which is not below
            // 900000, so the last reported time is 899500.
            if (_trailTime < VideoDuration)
            {
                OnTimeChanged(new MediaPlayerTimeChangedEventArgs(_trailTime));
            }
            else
            {
                Stop();
                MessageBox.Show(PlayerStringTable.TrailEndNotiText);
            }
        }

        public void LoadNetworkStream(Uri url)
        {
            // Starts the same timer as a file load; the URL is not read.
            this._trailTimer = new Timer(this.OnTrailTimer, null, 0, 500);
        }

        public void LoadSubtitle(string subtitleFilePath)
        {
        }

        public void Initialize()
        {

        }

        public FrameworkElement GetUiElement()
        {
            // A zero maximum size keeps the returned panel from taking up any space.
            var uiPanel = new Canvas
            {
                MaxHeight = 0,
                MaxWidth = 0
            };
            return uiPanel;
        }

        public void Play()
        {
            // Returns without raising events when nothing has been loaded or after Stop has run.
            if (this._trailTimer == null)
            {
                return;
            }
            OnDurationChanged(new MediaDurationChangedEventArgs(VideoDuration));
            Status = MediaStatus.Playing;
            OnStateChanged(new MediaStateChangedEventArgs(MediaStatus.Playing));
        }

        public void Pause()
        {
        }

        public void Stop()
        {
            Status = MediaStatus.Stopped;
            OnStateChanged(new MediaStateChangedEventArgs(MediaStatus.Stopped));
            OnMediaEnded();
            // Clears the timer and counter, so a later Play does nothing until another load.
            Dispose();
        }

        public void SetAspectRatio(double ratio)
        {
        }

        public void SwitchAudioTrack()
        {
        }

        public List<TrackInfo> GetSubtitleList()
        {
            return new List<TrackInfo>();
        }

        public void SwitchGraphicOptimize(bool enableOptimize)
        {

        }

        public int SubtitleIndex { get; set; }

        public float Position { get; set; }
        public int Volume { get; set; }
        public virtual long VideoDuration
        {
            // 86,400,000 minus 1000 gives 86,399,000 ms, one second short of a day.
            get { return 24 * 60 * 60 * 1000 - 1000L; }
        }
        public System.Drawing.Size VideoSize
        {
            get { return new System.Drawing.Size(800, 600); }
            set { }
        }
        /// <summary>
        /// Only Play and Stop change it.
        /// </summary>
        public MediaStatus Status { get; private set; }

        public bool Seekable
        {
            get { return false; }
        }

        public bool Pausable
        {
            get { return false; }
        }
        public double SubtitleDelay { get; set; }

        public float PlaybackRate
        {
            get
            {
                return 1;
            }
            set { }
        }

        protected virtual void OnTimeChanged(MediaPlayerTimeChangedEventArgs e)
        {
            EventHandler<MediaPlayerTimeChangedEventArgs> handler = this.TimeChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnPlayerPositionChanged(MediaPlayerPositionChangedEventArgs e)
        {
            EventHandler<MediaPlayerPositionChangedEventArgs> handler = this.PlayerPositionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnDurationChanged(MediaDurationChangedEventArgs e)
        {
            EventHandler<MediaDurationChangedEventArgs> handler = this.DurationChanged;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnStateChanged(MediaStateChangedEventArgs e)
        {
            EventHandler<MediaStateChangedEventArgs> handler = this.StateChanged;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnMediaEnded()
        {
            EventHandler handler = this.MediaEnded;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
    public class TrailTransparentPlayerKernel : TransparentPlayerKernel
    {
        public override long VideoDuration
        {
            // 900,000 ms, fifteen minutes, which takes 1800 timer ticks to reach.
            get { return 15 * 60 * 1000; }
        }
    }
}
