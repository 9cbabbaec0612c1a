/*
 * Wraps the WPF MediaPlayer as a player kernel. A file path or network URI is only stored at
 * first; GetUiElement later creates the player, opens that address, starts a 300 ms polling timer
 * and returns a WmpSurface built on the player for display. Player callbacks (opened, buffering,
 * ended) and Play, Pause and Stop set a private Status and then raise StateChanged by hand. While
 * the status is Playing, the timer reports the position as milliseconds through TimeChanged and as
 * a 0–1 fraction through PlayerPositionChanged. Stop raises Stopped and then disposes, which drops
 * the player, so GetUiElement must run again before further playback.
 */
using Zensatec.Configuration;
using Zensatec.Player;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Zensatec.Player.WmpPlayer;


namespace MediaPlayback.Kernel
{
    internal class MediaPlayerKernel
        : IPlayerKernel, IDisposable, IEventBroker
    {
        #region MediaPlayer Wpf

        /// <summary>
        /// Created only in GetUiElement and set to null in Dispose; most members check it for null
        /// before touching the player.
        /// </summary>
        private MediaPlayer m_Player;
        private PlayerInitParameter initParameter;
        private double aspectRatio;
        private string mediaUri;
        private System.Threading.Timer positionTimer;
        private WmpSurface videoElement;
        /// <summary>
        /// Last playback fraction from 0 to 1, written by the timer tick or by the Position setter.
        /// </summary>
        private float position;
        /// <summary>
        /// Volume on a 0–100 scale, kept even before a player exists and applied when GetUiElement
        /// creates one.
        /// </summary>
        private int volume;

        public MediaPlayerKernel()
        {
            this.initParameter = new PlayerInitParameter();
        }

        public void Dispose()
        {
            // The timer goes first so no new tick starts queuing work while the player is being
            // closed.
            positionTimer?.Dispose();

            // The field is cleared before the close is dispatched, so a tick already queued on the
            // dispatcher finds null and returns instead of using a closing player.
            var player = m_Player;
            m_Player = null;
            if (player != null)
            {
                DispatchHelper.Invoke(new Action(() =>
                {
                    // in Wpf, must close the player in mainthread
                    player.Close();
                    player = null;
                }), DispatcherPriority.Normal);
            }

            videoElement = null;
            mediaUri = string.Empty;
            // Status is reset without raising StateChanged, so after Stop the last state listeners
            // saw is Stopped.
            this.Status = MediaStatus.NothingSpecial;
            this.Seekable = false;
        }

        private void Player_MediaFailed(object sender, ExceptionEventArgs e)
        {
            var innerException = e.ErrorException.InnerException;
            // The inner exception text is appended only when one exists; a null part adds nothing
            // to the concatenation.
            MessageBox.Show(string.Concat("Media failed: ", e.ErrorException.Message, Environment.NewLine, innerException == null ? null : innerException.ToString()));
        }
        #endregion

        public event EventHandler MediaEnded;
        protected virtual void OnMediaEnded()
        {
            var handler = MediaEnded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #region IPlayerKernel Members

        public event EventHandler<MediaPlayerTimeChangedEventArgs> TimeChanged;
        protected virtual void OnTimeChanged(MediaPlayerTimeChangedEventArgs e)
        {
            var handler = TimeChanged;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler<MediaPlayerPositionChangedEventArgs> PlayerPositionChanged;
        protected virtual void OnPlayerPositionChanged(MediaPlayerPositionChangedEventArgs e)
        {
            var handler = PlayerPositionChanged;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler<MediaDurationChangedEventArgs> DurationChanged;
        protected virtual void OnDurationChanged(MediaDurationChangedEventArgs e)
        {
            var handler = DurationChanged;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler<MediaStateChangedEventArgs> StateChanged;
        protected virtual void OnStateChanged(MediaStateChangedEventArgs e)
        {
            var handler = StateChanged;
            if (handler != null)
                handler(this, e);
        }

        public PlayerInitParameter InitializeParameter
        {
            get
            {
                return this.initParameter;
            }
        }

        public void LoadMediaFile(String mediaFilePath)
        {
            // Nothing is opened here; GetUiElement later turns this string into an absolute Uri.
            this.mediaUri = mediaFilePath;
        }

        public void LoadNetworkStream(Uri networkUri)
        {
            this.mediaUri = networkUri.ToString();
        }

        public void LoadSubtitle(String subtitleFilePath)
        {
            // Shows a message box and loads nothing.
            MessageBox.Show("VLC 核心不支持加载外挂字幕");
        }

        /// <summary>
        /// Only resets status and seekability and always reports success.
        /// </summary>
        public bool Initialize()
        {
            this.Status = MediaStatus.NothingSpecial;
            this.Seekable = false;
            return true;
        }

        public Task<(bool result, String reason)> EnsurePlayerStatus()
        {
            // Returns an already completed task reporting ready with an empty reason, without
            // checking anything.
            return Task.FromResult((true, string.Empty));
        }
        #region MediaPlayer visual element
        public FrameworkElement GetUiElement()
        {
            m_Player = new MediaPlayer();
            // Converts the stored 0–100 volume to MediaPlayer's 0–1 range, e.g. 80 becomes 0.8.
            m_Player.Volume = this.volume / 100d;
            m_Player.ScrubbingEnabled = true;
            m_Player.MediaOpened += Player_MediaOpened;
            m_Player.MediaEnded += Player_MediaEnded;
            m_Player.MediaFailed += Player_MediaFailed;
            m_Player.BufferingStarted += Player_BufferingStarted;
            m_Player.BufferingEnded += Player_BufferingEnded;
            // UriKind.Absolute makes the Uri constructor throw for a relative path, so the loaded
            // address must be absolute.
            m_Player.Open(new Uri(mediaUri, UriKind.Absolute));

            // Due time zero fires the first tick at once, then every 300 ms on a thread-pool
            // thread.
            positionTimer = new System.Threading.Timer(OnTimerTick, null, TimeSpan.Zero, TimeSpan.FromMilliseconds(300));


            WmpSurface visualElement;
            // visual element
            visualElement = new WmpSurface(m_Player);
            visualElement.VerticalAlignment = VerticalAlignment.Stretch;
            visualElement.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.videoElement = visualElement;

            return visualElement;
        }

        private void Player_BufferingEnded(object sender, EventArgs e)
        {
            // Playback resumes through Play, which sets the Playing status and repeats its
            // playback-rate step.
            this.Play();
        }

        private void Player_BufferingStarted(object sender, EventArgs e)
        {
            // While the status is Buffering, timer ticks report nothing, because they only work in
            // the Playing state.
            this.Status = MediaStatus.Buffering;
            this.OnStateChanged(new MediaStateChangedEventArgs(MediaStatus.Buffering));
        }

        private void Player_MediaOpened(object sender, EventArgs e)
        {
            this.Seekable = true;

            Duration naturalDuration = m_Player.NaturalDuration;
            // NaturalDuration has no TimeSpan when the length is unknown; then no DurationChanged
            // is raised.
            if (naturalDuration.HasTimeSpan)
            {
                TimeSpan duration = naturalDuration.TimeSpan;
                this.OnDurationChanged(new MediaDurationChangedEventArgs(Convert.ToInt64(duration.TotalMilliseconds)));
            }
            // The status becomes Playing as soon as the media opens, even if Play has not been
            // called.
            this.Status = MediaStatus.Playing;
            this.OnStateChanged(new MediaStateChangedEventArgs(this.Status));
        }

        private void Player_MediaEnded(object sender, EventArgs e)
        {
            // Clearing Seekable makes the Position setter ignore writes after the end.
            this.Seekable = false;
            this.Status = MediaStatus.Ended;
            this.OnStateChanged(new MediaStateChangedEventArgs(this.Status));
            this.OnMediaEnded();
        }

        private void OnTimerTick(object sender)
        {
            // Skips the dispatch once disposed; the second check inside the action covers a
            // Dispose that runs after the work was queued.
            if(m_Player == null)
            {
                return;
            }

            if(this.Status == MediaStatus.Playing)
            {
                DispatchHelper.Invoke(new Action(() =>
                {
                    if (m_Player == null)
                    {
                        return;
                    }

                    var currentPos = m_Player.Position;
                    this.OnTimeChanged(new MediaPlayerTimeChangedEventArgs(Convert.ToInt64(currentPos.TotalMilliseconds)));

                    var duration = m_Player.NaturalDuration;
                    if (duration.HasTimeSpan)
                    {
                        // Playback fraction from the position and the duration, e.g. 30 000 ms of
                        // 120 000 ms gives 0.25.
                        this.position = Convert.ToSingle(m_Player.Position.TotalMilliseconds / m_Player.NaturalDuration.TimeSpan.TotalMilliseconds);
                        this.OnPlayerPositionChanged(new MediaPlayerPositionChangedEventArgs(position));
                    }
                }), DispatcherPriority.Normal);
            }
        }

        public void Play()
        {
            if (m_Player == null)
            {
                return;
            }

            m_Player.Play();
            this.Status = MediaStatus.Playing;
            this.OnStateChanged(new MediaStateChangedEventArgs(this.Status));

            // The current rate is saved in the variable named targetVolume, set to 1, and restored
            // on the dispatcher 500 ms later; at rate 2, playback runs at 1 for half a second and
            // then returns to 2.
            float targetVolume = this.PlaybackRate;
            this.PlaybackRate = 1f;

            Task.Delay(500).ContinueWith((t) =>
            {
                DispatchHelper.Invoke(new Action(() => this.PlaybackRate = targetVolume), DispatcherPriority.Normal);
            }).ConfigureAwait(false);
        }

        public void Pause()
        {
            if (m_Player != null)
            {
                m_Player.Pause();
            }
            // The status becomes Paused even when no player exists.
            this.Status = MediaStatus.Paused;
            this.OnStateChanged(new MediaStateChangedEventArgs(this.Status));
        }

        public void Stop()
        {
            this.Status = MediaStatus.Stopped;
            this.OnStateChanged(new MediaStateChangedEventArgs(this.Status));
            // Dispose runs after the Stopped event and then quietly resets the status to
            // NothingSpecial.
            this.Dispose();
        }
        #endregion

        #region Aspect ratio, tracks and playback properties

        public void SetAspectRatio(double ratio)
        {
            // The ratio is always stored, but it reaches the surface now only if a video element
            // already exists.
            this.aspectRatio = ratio;
            if (this.videoElement != null)
            {
                DispatchHelper.Invoke(new Action(
                    () =>
                    {
                        this.videoElement.SetAspectRatio(this.aspectRatio);
                    }), DispatcherPriority.Normal
                );
            }
        }
        

        public List<TrackInfo> GetSubtitleList()
        {
            return new List<TrackInfo>();
        }

        public int SubtitleId
        {
            get
            {
                // Always -1, which matches the empty subtitle list; the setter ignores its value.
                return -1;
            }
            set
            {
            }
        }

        public float Position
        {
            get
            {
                return position;
            }
            set
            {
                // Writes are ignored unless the media is seekable, a player exists and its
                // duration is known; e.g. 0.25 of a 120 000 ms duration seeks to 30 000 ms.
                if (this.Seekable && m_Player != null && m_Player.NaturalDuration.HasTimeSpan)
                {
                    this.position = value;
                    m_Player.Position = TimeSpan.FromMilliseconds(this.position * m_Player.NaturalDuration.TimeSpan.TotalMilliseconds);
                }
            }
        }

        public int Volume
        {
            get
            {
                if(m_Player != null)
                {
                    // Reads the live player volume back and rounds it to the 0–100 scale, e.g.
                    // 0.333 becomes 33, and caches it for when there is no player.
                    volume = Convert.ToInt32(m_Player.Volume * 100d);
                }

                return volume;

            }
            set
            {
                this.volume = value;
                if (m_Player != null)
                {
                    m_Player.Volume = this.volume / 100d;
                }
            }
        }

        public long VideoDuration
        {
            get
            {
                if (m_Player != null)
                {
                    Duration duration = m_Player.NaturalDuration;
                    if (duration.HasTimeSpan)
                    {
                        // Duration in milliseconds; 0 when there is no player or the length is
                        // unknown.
                        return Convert.ToInt64(m_Player.NaturalDuration.TimeSpan.TotalMilliseconds);
                    }
                }
                return 0;
            }
        }

        public System.Drawing.Size VideoSize => new System.Drawing.Size(m_Player.NaturalVideoWidth, m_Player.NaturalVideoHeight);

        private MediaStatus status;
        public MediaStatus Status
        {
            get
            {
                return status;
            }
            private set
            {
                status = value;
            }
        }
        bool seekable;
        public bool Seekable
        {
            get
            {
                return seekable;
            }
            private set
            {
                seekable = value;
            }
        }

        /// <summary>
        /// False while no player exists.
        /// </summary>
        public bool Pausable => m_Player == null ? false : m_Player.CanPause;

        private double subtitleDelay;
        public double SubtitleDelay
        {
            get
            {
                return subtitleDelay;
            }
            set
            {
                subtitleDelay = value;
            }
        }

        private double audioDelay;
        public double AudioDelay
        {
            get
            {
                return audioDelay;
            }
            set
            {
                audioDelay = value;
            }
        }

        public float PlaybackRate
        {
            get
            {
                return (float)m_Player.SpeedRatio;
            }
            set
            {
                // The playback rate is kept between 0.3 and 4.0 
                float rate = value;
                // e.g. a value of 5 is stored as 4.0, and 0.1 is stored as 0.3.
                if (rate > 4.0f)
                {
                    rate = 4.0f;
                }
                else if (rate < 0.3f)
                {
                    rate = 0.3f;
                }
                m_Player.SpeedRatio = rate;
            }
        }

        public int VideoTrackIndex
        {
            get
            {
                // Fixed at 1, the Id of the single entry that GetAudioTrackList returns; the
                // setter ignores its value.
                return 1;
            }
            set
            {
            }
        }


        public int AudioTrackIndex
        {
            get
            {
                return 1;
            }
            set
            {
            }
        }

        private bool supportLoadSubtitle;
        public bool SupportLoadSubtitle
        {
            get
            {
                return supportLoadSubtitle;
            }
            set
            {
                supportLoadSubtitle = value;
            }
        }

        public BalanceMode Balance
        {
            get
            {
                if (m_Player == null)
                {
                    return BalanceMode.Full;
                }

                // Values between -0.5 and 0.5 count as Full, e.g. -0.7 gives Left, 0.2 gives Full
                // and 0.6 gives Right.
                if (m_Player.Balance < -0.5)
                {
                    return BalanceMode.Left;
                }
                else if (m_Player.Balance > 0.5)
                {
                    return BalanceMode.Right;
                }
                else
                {
                    return BalanceMode.Full;
                }
            }
            set
            {
                if (m_Player != null)
                {
                    switch (value)
                    {
                        case BalanceMode.Left:
                            m_Player.Balance = -1d;
                            break;
                        case BalanceMode.Right:
                            m_Player.Balance = 1d;
                            break;
                        // Any value not named in the switch falls through to the centred balance
                        // of 0.
                        default:
                        case BalanceMode.Full:
                            m_Player.Balance = 0d;
                            break;
                    }
                }
            }
        }

        #endregion

        public List<TrackInfo> GetAudioTrackList()
        {
            var rtn = new List<TrackInfo>(1);
            // One fixed entry, whose Id matches the value AudioTrackIndex returns.
            rtn.Add(new TrackInfo { Id = 1, Name = "Default" });
            return rtn;
        }

        public void NextFrame()
        {
        }

        #endregion
    }
}
