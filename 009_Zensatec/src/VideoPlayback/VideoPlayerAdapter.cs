/*
 * Wraps a WPFMediaKit VMR9 video element behind the player-kernel interface so the host can play a
 * local media file through it. The host calls LoadMediaFile and Initialize, then GetUiElement,
 * which wires the element's events, sets its source, works out the duration and starts a 300 ms
 * timer. On each tick while playing, the timer reads the element's position on the dispatcher and
 * raises time and position events. State changes go out through StateChanged, and Dispose or Stop
 * releases the element and resets the state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Zensatec.Player;
using WPFMediaKit.DirectShow.Controls;
using WPFMediaKit.DirectShow.MediaPlayers;

namespace VideoPlayback
{
    internal class VideoPlayerAdapter : IPlayerKernel, IDisposable, IEventBroker, ITakeScreenshot
    {
        private Vmr9Element videoElement;
        private string mediaPath;
        private double aspectRatio;
        /// <summary>
        /// Created in GetUiElement and disposed in Dispose, so its callbacks run only between those
        /// two calls.
        /// </summary>
        private Timer positionTimer;
        /// <summary>
        /// Playback position as a fraction of duration, where 0.25 means a quarter of the way
        /// through.
        /// </summary>
        private float position;
        /// <summary>
        /// Volume as a percentage that maps onto the element's 0 to 1 scale.
        /// </summary>
        private int volume;
        /// <summary>
        /// Length in milliseconds when it comes from MediaDetector; 0 means no length is known yet.
        /// </summary>
        private long duration;
        public void Dispose()
        {
            positionTimer?.Dispose();
            // The field is cleared before the close is queued, so a timer tick or an
            // UpdatePosition that runs meanwhile sees null and returns.
            Vmr9Element element = videoElement;
            videoElement = null;
            if (element != null)
            {
                // The element is closed on the dispatcher thread, because it is a WPF element.
                DispatchHelper.Invoke(() =>
                {
                    element.Close();
                    element = null;
                }, DispatcherPriority.Normal);
            }
            mediaPath = string.Empty;
            Status = MediaStatus.NothingSpecial;
            Seekable = false;
        }

        public event EventHandler MediaEnded;

        protected virtual void OnMediaEnded()
        {
            // Copying the delegate to a local means a subscriber that leaves between the null
            // check and the call cannot make the call throw; the other On* raisers do the same.
            EventHandler handler = MediaEnded;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public event EventHandler<MediaPlayerTimeChangedEventArgs> TimeChanged;

        protected virtual void OnTimeChanged(MediaPlayerTimeChangedEventArgs d)
        {
            EventHandler<MediaPlayerTimeChangedEventArgs> handler = TimeChanged;
            if (handler != null) handler(this, d);
        }

        public event EventHandler<MediaPlayerPositionChangedEventArgs> PlayerPositionChanged;

        protected virtual void OnPlayerPositionChanged(MediaPlayerPositionChangedEventArgs d)
        {
            EventHandler<MediaPlayerPositionChangedEventArgs> handler = PlayerPositionChanged;
            if (handler != null) handler(this, d);
        }

        public event EventHandler<MediaDurationChangedEventArgs> DurationChanged;

        protected virtual void OnDurationChanged(MediaDurationChangedEventArgs d)
        {
            EventHandler<MediaDurationChangedEventArgs> handler = DurationChanged;
            if (handler != null) handler(this, d);
        }

        public event EventHandler<MediaStateChangedEventArgs> StateChanged;

        protected virtual void OnStateChanged(MediaStateChangedEventArgs d)
        {
            EventHandler<MediaStateChangedEventArgs> handler = StateChanged;
            if (handler != null) handler(this, d);
        }
        private readonly PlayerInitParameter initializeParameter = new PlayerInitParameter();

        public PlayerInitParameter InitializeParameter => initializeParameter;
        public void LoadMediaFile(string d)
        {
            mediaPath = d;
        }

        /// <summary>
        /// Only local files set through LoadMediaFile can be played.
        /// </summary>
        public void LoadNetworkStream(Uri d) => throw new NotSupportedException();

        public void LoadSubtitle(string d)
        {
        }

        public bool Initialize()
        {
            // Called off the UI thread, the method queues itself on the dispatcher through
            // InitializeOnDispatcher, which re-enters here on the right thread and creates the
            // element.
            if (!DispatchHelper.CheckAccess())
            {
                DispatchHelper.Invoke(InitializeOnDispatcher, DispatcherPriority.Normal);
                return true;
            }
            // With manual loaded and unloaded behaviour the element neither starts nor closes on
            // its own when it enters or leaves the visual tree; Play, Pause and Dispose control
            // it.
            videoElement = new Vmr9Element
            {
                LoadedBehavior = MediaState.Manual,
                UnloadedBehavior = MediaState.Manual
            };
            return true;
        }

        public Task<(bool, string)> EnsurePlayerStatus()
        {
            // Nothing has to be checked, so the task is already complete and reports success with
            // an empty message.
            return Task.FromResult((true, string.Empty));
        }

        /// <summary>
        /// Needs Initialize to have created the element and LoadMediaFile to have set the path; it
        /// also starts the position timer, so it belongs to a single playback session.
        /// </summary>
        public FrameworkElement GetUiElement()
        {
            try
            {
                videoElement.BeginInit();
                // Volume values set before the element existed are applied here; for example 80
                // becomes 0.8.
                videoElement.Volume = volume / 100d;
                videoElement.MediaOpened += OnElementMediaOpened;
                videoElement.MediaEnded += OnElementMediaEnded;
                videoElement.MediaFailed += OnElementMediaFailed;
                videoElement.EndInit();
                videoElement.Source = mediaPath;
                duration = videoElement.MediaDuration;

                // If the element reports no length, MediaDetector reads the file: first the video
                // stream length, then the audio stream length for files with no video.
                if (duration == 0)
                {
                    MediaDetector mediaDetector = new MediaDetector();
                    mediaDetector.LoadMedia(mediaPath);
                    duration = Convert.ToInt64(mediaDetector.VideoStreamLength.TotalMilliseconds);
                    if (duration <= 0)
                    {
                        duration = Convert.ToInt64(mediaDetector.AudioStreamLength.TotalMilliseconds);
                    }
                    // DurationChanged is raised only when a length was found; OnElementMediaOpened
                    // raises it again later either way.
                    if (duration != 0)
                    {
                        DurationChanged?.Invoke(this, new MediaDurationChangedEventArgs(duration));
                    }
                }
                // A zero due time makes the first tick fire at once; ticks run on thread-pool
                // threads.
                positionTimer = new Timer(OnTimerTick, null, TimeSpan.Zero, TimeSpan.FromMilliseconds(300));

            }
            catch
            {
                // Any failure during setup marks the player as Error before the exception is
                // rethrown to the caller.
                Status = MediaStatus.Error;
                throw;
            }
            return videoElement;
        }

        private void OnElementMediaFailed(object d, MediaFailedEventArgs e)
        {
            MessageBox.Show(string.Empty + e.Message);
            Status = MediaStatus.Error;
            StateChanged?.Invoke(this, new MediaStateChangedEventArgs(Status));
        }

        private void OnTimerTick(object d)
        {
            if (videoElement == null) return;
            // Positions are only pushed while playing, so a paused or ended player sends no time
            // events.
            if (Status != MediaStatus.Playing) return;

            // Reading the element must happen on the dispatcher, so the tick only queues
            // UpdatePosition.
            DispatchHelper.Invoke(UpdatePosition, DispatcherPriority.Normal);

        }

        private void OnElementMediaEnded(object d, EventArgs e)
        {
            Seekable = false;
            // Seeking is turned off and Ended is reported through StateChanged before MediaEnded
            // is raised.
            Status = MediaStatus.Ended;
            StateChanged?.Invoke(this, new MediaStateChangedEventArgs(Status));
            OnMediaEnded();
        }

        private void OnElementMediaOpened(object d, EventArgs e)
        {
            // Opening enables seeking and resends the duration, so subscribers get it even if
            // GetUiElement found none.
            Seekable = true;
            DurationChanged?.Invoke(this, new MediaDurationChangedEventArgs(duration));
            Status = MediaStatus.Playing;
            StateChanged?.Invoke(this, new MediaStateChangedEventArgs(Status));
        }

        public void Play()
        {
            if (videoElement == null) return;
            videoElement.Play();
            Status = MediaStatus.Playing;
            StateChanged?.Invoke(this, new MediaStateChangedEventArgs(Status));
        }

        public void Pause()
        {
            // Paused is reported even when there is no element.
            videoElement?.Pause();
            Status = MediaStatus.Paused;
            StateChanged?.Invoke(this, new MediaStateChangedEventArgs(Status));
        }

        public void Stop()
        {
            // Stopped is announced before Dispose, which then sets the status to NothingSpecial
            // without raising an event.
            Status = MediaStatus.Stopped;
            StateChanged?.Invoke(this, new MediaStateChangedEventArgs(Status));

            Dispose();
        }

        public void SetAspectRatio(double d)
        {
            aspectRatio = d;
        }

        public List<TrackInfo> GetSubtitleList()
        {
            return new List<TrackInfo>();
        }

        public int SubtitleId { get => -1; set { } }

        public float Position
        {
            get => position;

            set
            {
                // Seeks are ignored until the media has opened and after it has ended.
                if (!Seekable) return;
                if (videoElement == null) return;
                position = value;
                // Fraction times milliseconds times 10,000 gives 100-nanosecond ticks; for example
                // 0.5 of 120,000 ms gives 600,000,000 ticks, which is 60 seconds.
                videoElement.MediaPosition = (long)(position * duration * 10000f);
            }
        }

        public int Volume
        {
            get
            {

                if (videoElement == null) return volume;
                // Reads back the element's volume so outside changes show up; for example 0.75
                // gives 75.
                volume = Convert.ToInt32(videoElement.Volume * 100);
                return volume;
            }

            set
            {
                volume = value;
                if (videoElement == null) return;
                videoElement.Volume = (double)volume / 100;
            }
        }

        public long VideoDuration
        {
            get
            {
                // Reports 0 after Dispose even though the field keeps its last value.
                if (videoElement == null) return 0;
                return duration;
            }
        }

        public System.Drawing.Size VideoSize
        {
            get => new System.Drawing.Size(videoElement.NaturalVideoWidth, videoElement.NaturalVideoHeight);
        }

        public MediaStatus Status { get; private set; }

        public bool Seekable { get; private set; }

        public bool Pausable => videoElement != null;

        public double SubtitleDelay { get; set; }

        public double AudioDelay { get; set; }

        public float PlaybackRate
        {
            get => (float)videoElement.SpeedRatio;
            set
            {
                float l = value;
                // The rate is clamped to between 0.3 and 4.0; for example 0.1 becomes 0.3 and 5
                // becomes 4.
                if (l <= 0.3)
                {
                    l = 0.3f;
                }
                else if (l > 4.0)
                {
                    l = 4.0f;
                }
                videoElement.SpeedRatio = l;
            }
        }

        public int VideoTrackIndex
        {
            get
            {
                // Only one track is exposed, with id 1, which matches GetAudioTrackList.
                return 1;

            }set
            {
            }
        }

        public int AudioTrackIndex
        {
            get
            {
                return 1;

            }set
            {
            }
        }
        public bool SupportLoadSubtitle { get; set; }
        public BalanceMode Balance
        {
            get
            {
                if (videoElement == null) return BalanceMode.Full;
                // Any balance past ±0.5 counts as fully left or fully right, so 0.7 reads as Right
                // and 0.2 reads as Full.
                if (videoElement.Balance > 0.5)
                {
                    return BalanceMode.Right;
                }
                else if (videoElement.Balance < -0.5)
                {
                    return BalanceMode.Left;
                }
                else
                {
                    return BalanceMode.Full;
                }
            }
            set
            {
                if (videoElement == null) return;
                switch (value)
                {
                    case BalanceMode.Left:
                        videoElement.Balance = -1;
                        break;
                    case BalanceMode.Right:
                        videoElement.Balance = 1;
                        break;
                    // Unknown values fall through to centred balance.
                    default:
                    case BalanceMode.Full:
                        videoElement.Balance = 0;
                        break;
                }
            }
        }

        public List<TrackInfo> GetAudioTrackList()
        {
            List<TrackInfo> l = new List<TrackInfo>(1);
            l.Add(new TrackInfo
            {
                Id = 1,
                Name = string.Empty
            });
            return l;
        }

        public void NextFrame()
        {
            if (videoElement == null) return;

            Vmr9Player v = videoElement.VmrPlayer;
            if (v == null) return;

            // Frame stepping runs on the player's own dispatcher, not the UI dispatcher.
            v.Dispatcher.Invoke(new Action(StepOneFrame));
        }

        public bool TakeScreenShot(string d)
        {
            if (videoElement == null) return false;
            try
            {
                videoElement.ToImage(d);
                // Success means the file exists after the capture; any exception is traced and
                // reported as false.
                return File.Exists(d);
            }
            catch (Exception m)
            {
                Trace.WriteLine(m);
                return false;
            }
        }

        private void InitializeOnDispatcher()
        {
            Initialize();
        }

        private void UpdatePosition()
        {
            if (videoElement == null) return;
            // Dividing the element's position by 10,000 turns ticks into milliseconds; for example
            // 30,000 ms out of 120,000 gives a position of 0.25.
            long time = videoElement.MediaPosition / 10000L;
            OnTimeChanged(new MediaPlayerTimeChangedEventArgs(time));
            position = Convert.ToSingle(time) / duration;
            OnPlayerPositionChanged(new MediaPlayerPositionChangedEventArgs(position));
        }

        private void StepOneFrame()
        {
            videoElement.VmrPlayer.FrameStep(1);
        }
    }
}
