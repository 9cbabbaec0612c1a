/*
 * Plays local files and network streams through a VLC media-player factory, a player and a media
 * object kept in fields, and reports playback back to the host through this class's own events and
 * properties. Initialize must run first: it builds the factory from command-line options, and both
 * load methods dereference it. Each load replaces the player and media, routes their events into
 * the class events and parses the new media. GetUiElement reads the current player's renderer, so
 * it needs a load to have happened. Dispose releases media, player, factory and UI container in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Torlatro.VideoImageSource;
using Declarations;
using Declarations.Events;
using Declarations.Media;
using Declarations.Players;
using Implementation;
using Zensatec.Player.VlcPlayer;
using MessageBox = System.Windows.MessageBox;
using Screen = System.Windows.Forms.Screen;
using Size = System.Drawing.Size;

#nullable enable

namespace Zensatec.Player.Kernel
{
    internal partial class PlayerHost : IPlayerKernel, IDisposable, IEventBroker, ITakeScreenshot
    {
        /// <summary>
        /// Created only by Initialize; the load methods assume it is set.
        /// </summary>
        private IMediaPlayerFactory? m_vlc;
        /// <summary>
        /// Local files get the disk-player variant and network streams a plain video player, which
        /// decides whether the track, subtitle and delay members do anything.
        /// </summary>
        private IVideoPlayer? m_player;
        private IMedia? m_media;
        private readonly PlayerInitParameter m_initParameter = new PlayerInitParameter();
        private string? m_fileName;
        /// <summary>
        /// Holds the container handed out by GetUiElement; SetAspectRatio assumes it exists.
        /// </summary>
        private VideoContainer? m_uiElement;
        /// <summary>
        /// Cached frame size, cleared on every load so the next VideoSize read queries the new
        /// media.
        /// </summary>
        private Size? videoSize;

        /// <summary>
        /// Playback is stopped before the media is released, so the media can leave its active
        /// states.
        /// </summary>
        public void Dispose()
        {
            m_player?.Stop();

            if (m_media != null)
            {
                // Blocks the calling thread, polling every 300 ms, until the media is no longer
                // playing, opening, buffering or paused; an unchanging active state keeps it
                // waiting.
                while (m_media.State == MediaState.Playing
                       || m_media.State == MediaState.Opening
                       || m_media.State == MediaState.Buffering
                       || m_media.State == MediaState.Paused)
                {
                    Thread.Sleep(300);
                }
                m_media.Dispose();
                m_media = null;
            }

            if (m_player != null)
            {
                m_player.Dispose();
                m_player = null;
            }

            if (m_vlc != null)
            {
                m_vlc.Dispose();
                m_vlc = null;
            }

            if (m_uiElement != null)
            {
                m_uiElement.Release(true);
            }
            m_uiElement = null;
        }

        /// <summary>
        /// Fired when media has ended.
        /// </summary>
        public event EventHandler? MediaEnded;
        /// <summary>
        /// Pauses before notifying, but Pause only acts while the player is playing and Pausable
        /// holds, so media with no known length is not paused here.
        /// </summary>
        protected virtual void OnMediaEnded()
        {
            Pause();
            MediaEnded?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Fired when player's time has changed.
        /// </summary>
        public event EventHandler<MediaPlayerTimeChangedEventArgs>? TimeChanged;
        protected virtual void OnTimeChanged(MediaPlayerTimeChangedEventArgs e) => TimeChanged?.Invoke(this, e);

        /// <summary>
        /// Fired when player's position has changed.
        /// </summary>
        public event EventHandler<MediaPlayerPositionChangedEventArgs>? PlayerPositionChanged;
        protected virtual void OnPositionChanged(MediaPlayerPositionChangedEventArgs e) => PlayerPositionChanged?.Invoke(this, e);

        /// <summary>
        /// Fired when media duration has changed.
        /// </summary>
        public event EventHandler<MediaDurationChangedEventArgs>? DurationChanged;
        protected virtual void OnDurationChanged(MediaDurationChangedEventArgs e) => DurationChanged?.Invoke(this, e);

        /// <summary>
        /// Fired when media state has changed.
        /// </summary>
        public event EventHandler<MediaStateChangedEventArgs>? StateChanged;
        protected virtual void OnStateChanged(MediaStateChangedEventArgs e) => StateChanged?.Invoke(this, e);

        public PlayerInitParameter InitializeParameter => m_initParameter;

        /// <summary>
        /// Any previous player is stopped and disposed before a new one is made, and handlers are
        /// attached to the new player only, so old players raise nothing into the class events.
        /// </summary>
        public void LoadMediaFile(string fileName)
        {
            m_fileName = fileName;
            m_player?.Stop();
            m_player?.Dispose();
            videoSize = null;
            // The disk-player variant is what the track, subtitle and delay members test for;
            // without it they return defaults.
            m_player = m_vlc!.CreatePlayer<IDiskPlayer>();
            AttachPlayerEvents();
            if (m_media != null)
                m_media.Dispose();
            // The old media is disposed before replacement, so only one media object is held at a
            // time.
            m_media = m_vlc.CreateMedia<IMediaFromFile>(m_fileName);
            m_player.Open(m_media);
            m_media.Parse(true);
            // Media-level events are wired after opening and parsing; duration and state are
            // translated into the host's event argument types.
            m_media.Events.DurationChanged += (_, e) => OnDurationChanged(new MediaDurationChangedEventArgs(e.NewDuration));
            m_media.Events.StateChanged += (_, e) => OnStateChanged(new MediaStateChangedEventArgs(e.NewState.ToMediaStatus()));
        }

        /// <summary>
        /// Called once per new player; each call adds handlers to that player's event set only.
        /// </summary>
        private void AttachPlayerEvents()
        {
            m_player!.Events.MediaEnded += (_, _) => OnMediaEnded();
            m_player.Events.TimeChanged += (_, e) => OnTimeChanged(new MediaPlayerTimeChangedEventArgs(e.NewTime));
            m_player.Events.PlayerPositionChanged += (_, e) => OnPositionChanged(new MediaPlayerPositionChangedEventArgs(e.NewPosition));
        }

        /// <summary>
        /// Mirrors LoadMediaFile except the player is a plain video player, so track lists come
        /// back empty and track indexes read 0 for streams.
        /// </summary>
        public void LoadNetworkStream(Uri address)
        {
            m_player?.Stop();
            m_player?.Dispose();
            videoSize = null;
            m_player = m_vlc!.CreatePlayer<IVideoPlayer>();
            AttachPlayerEvents();
            if (m_media != null)
                m_media.Dispose();
            // The media is opened from the absolute URI string of the address.
            m_media = m_vlc.CreateMedia<IMedia>(address.AbsoluteUri);
            m_player.Open(m_media);
            m_media.Parse(true);
            m_media.Events.DurationChanged += (_, e) => OnDurationChanged(new MediaDurationChangedEventArgs(e.NewDuration));
            m_media.Events.StateChanged += (_, e) => OnStateChanged(new MediaStateChangedEventArgs(e.NewState.ToMediaStatus()));
        }

        /// <summary>
        /// Does nothing until a load has created a player.
        /// </summary>
        public void LoadSubtitle(string subtitle)
        {
            m_player?.AddSlave(subtitle);
        }

        /// <summary>
        /// Returns false after showing an error box when the OS major version is below 6 or any
        /// connected screen runs under 32 bits per pixel; no factory is created in those cases.
        /// </summary>
        public bool Initialize()
        {
            if (Environment.OSVersion.Version.Major < 6)
            {
                MessageBox.Show("VLC 初始化失败，请检查与您的系统是否兼容，以及是否安装相应的 Visual C++ 2019 运行库（x86 或 x64）。",
                    "VLC 错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            if (Screen.AllScreens.Any(s => s.BitsPerPixel < 32))
            {
                MessageBox.Show("VLC 初始化失败。",
                    "VLC 错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // Options passed to the VLC engine; hardware decoding is turned off unless the init
            // parameter enables it.
            List<string> parameters = new List<string>
            {
                "--ignore-config",
                "--no-media-library",
                "--no-stats",
                !InitializeParameter.EnableHardwareAcceleration ? "--avcodec-hw=none" : "--avcodec-hw=any",
                "--no-lua",
                "--intf=dummy",
                "--generic-fullscreen",
                "--no-audio-visual"
            };

            if (m_initParameter.LiteMode)
            {
                parameters.Add("--no-video-title-show");
            }
            // File caching is appended last, as the integer from the init parameter.
            parameters.Add("--file-caching=" + m_initParameter.FileCaching.ToString());

            // Re-initialising replaces the factory and drops any player, so a load is needed again
            // before playback.
            if (m_vlc != null)
            {
                m_vlc.Dispose();
                m_vlc = null;
            }
            m_vlc = new MediaPlayerFactory(parameters.ToArray(), false, false);

            if (m_player != null)
            {
                m_player.Dispose();
                m_player = null;
            }
            return true;
        }
        /// <summary>
        /// Always reports success immediately, with an empty reason.
        /// </summary>
        public Task<(bool result, string reason)> EnsurePlayerStatus()
        {
            return Task.FromResult((true, string.Empty));
        }
        /// <summary>
        /// The frame is fitted to the default bounds before the container is made; the player must
        /// already exist, because its custom renderer is attached.
        /// </summary>
        public FrameworkElement GetUiElement()
        {
            FitVideoToBounds(m_initParameter.DefaultWidth, m_initParameter.DefaultHeight);
            m_uiElement = new VideoContainer();
            m_uiElement.Renderer = m_player!.CustomRenderer;
            return m_uiElement;
        }

        /// <summary>
        /// Both a player and loaded media are required; otherwise the call is ignored.
        /// </summary>
        public void Play()
        {
            if (m_player != null && m_media != null)
            {
                m_player.Play();
            }
        }
        public void Pause()
        {
            if (m_player != null && m_player.IsPlaying && Pausable)
            {
                m_player.Pause();
            }
        }
        public void Stop() => m_player?.Stop();
        /// <summary>
        /// A ratio within 0.001 of zero means "use the video's own ratio": a 1920×1080 frame gives
        /// 1920 / 1080 ≈ 1.778.
        /// </summary>
        public void SetAspectRatio(double ratio)
        {
            if (Math.Abs(ratio) < 0.001)
            {
                var size = VideoSize;
                m_uiElement!.AspectRatio = (double)size.Width / size.Height;
            }
            else
            {
                m_uiElement!.AspectRatio = ratio;
            }
            // Replays a size change with the current render size so the container recomputes its
            // layout with the new ratio.
            m_uiElement.UpdateRenderSize(new SizeChangedInfo(m_uiElement, m_uiElement.RenderSize, false, false));
        }
        public bool SupportLoadSubtitle => true;
        /// <summary>
        /// Only a disk player exposes audio tracks; for streams or before any load the list is
        /// empty.
        /// </summary>
        public List<TrackInfo> GetAudioTrackList()
        {
            var list = new List<TrackInfo>(2);
            if (m_player is not IDiskPlayer p)
                return list;

            var s = p.AudioTrackDescription;
            if (s == null)
                return list;

            list.AddRange(s.Select(t => new TrackInfo
            {
                Id = t.Id,
                Name = string.Equals(t.Name, "Disable", StringComparison.OrdinalIgnoreCase) ? "禁用" : t.Name
            }));

            return list;
        }

        public void NextFrame() => m_player?.NextFrame();

        /// <summary>
        /// Empty when there is no player, the player is not a disk player, or it has no subtitle
        /// descriptions.
        /// </summary>
        public List<TrackInfo> GetSubtitleList()
        {
            if (m_player == null)
                return new List<TrackInfo>(0);

            if (m_player is not IDiskPlayer p)
                return new List<TrackInfo>();

            var s = p.SubtitlesTrackDescription;
            if (s == null)
                return new List<TrackInfo>();

            return s.Select(t =>
                {
                    var name = t.Name;
                    if (string.Equals(t.Name, "Disable", StringComparison.OrdinalIgnoreCase))
                        name = "禁用";
                    // Removes " - Track" when it follows a non-space character: "movie.srt - Track
                    // 1" becomes "movie.srt 1".
                    name = Regex.Replace(name, @"(?<pre>\S)( - )(?<sub>Track)",
                        "${pre}",
                        RegexOptions.IgnoreCase);
                    // A track counts as external when its cleaned name contains ".srt".
                    return new TrackInfo { Id = t.Id, Name = name, IsExternal = name.Contains(".srt") };
                })
                .ToList();
        }

        /// <summary>
        /// Reads 0 and ignores writes unless the player is a disk player; the same holds for the
        /// two track indexes below.
        /// </summary>
        public int SubtitleId
        {
            get => (m_player as IDiskPlayer)?.SubtitlesTrack ?? 0;
            set
            {
                if (m_player is IDiskPlayer p)
                {
                    p.SubtitlesTrack = value;
                }
            }
        }

        public int VideoTrackIndex
        {
            get => (m_player as IDiskPlayer)?.VideoTrack ?? 0;
            set
            {
                if (m_player is IDiskPlayer p)
                {
                    p.VideoTrack = value;
                }
            }
        }
        public int AudioTrackIndex
        {
            get => (m_player as IDiskPlayer)?.AudioTrack ?? 0;
            set
            {
                if (m_player is IDiskPlayer p)
                {
                    p.AudioTrack = value;
                }
            }
        }

        /// <summary>
        /// Position is a fraction of the media, clamped to 0..1, and applied only when the player
        /// is seekable and media is loaded.
        /// </summary>
        public float Position
        {
            get => m_player?.Position ?? 0.0f;
            set
            {
                if (value > 1.0f) value = 1.0f;
                if (value < 0.0f) value = 0.0f;

                if (m_player?.IsSeekable == true && m_media != null)
                {
                    m_player.Position = value;
                }
            }
        }

        /// <summary>
        /// The host scale 0..100 maps to the engine scale 0..140: setting 50 sends 70, and reading
        /// 70 gives 70 / 1.4 = 50.
        /// </summary>
        public int Volume
        {
            get => m_player == null ? 0 : Convert.ToInt32(m_player.Volume / 1.4);
            set
            {
                if (value < 0) value = 0;
                if (value > 100) value = 100;
                if (m_player != null)
                    m_player.Volume = Convert.ToInt32(value * 1.4);
            }
        }
        /// <summary>
        /// The host value times one million is the engine value, so 0.5 becomes 500000; it applies
        /// only to audio-capable players.
        /// </summary>
        public double AudioDelay
        {
            get => m_player is IAudioPlayer p ? p.Delay / 1000000.0 : 0.0;
            set
            {
                if (m_player is IAudioPlayer p)
                    p.Delay = Convert.ToInt64(value * 1000000.0);
            }
        }

        /// <summary>
        /// Clamped to 0.3..4.0: a request of 5 becomes 4.0 and 0.1 becomes 0.3.
        /// </summary>
        public float PlaybackRate
        {
            get => m_player?.PlaybackRate ?? 1.0f;
            set
            {
                if (value < 0.3)
                    value = 0.3f;
                else if (value > 4.0)
                    value = 4.0f;

                if (m_player != null)
                    m_player.PlaybackRate = value;
            }
        }
        /// <summary>
        /// Any failure while reading the length reports 0, which also makes Pausable false.
        /// </summary>
        public long VideoDuration
        {
            get
            {
                try
                {
                    if (m_player == null)
                        return 0;

                    return m_player.Length;
                }
#pragma warning disable CA1031 // Do not catch general exception types
                catch
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Uses the same one-million factor as AudioDelay, but only on a disk player.
        /// </summary>
        public double SubtitleDelay
        {
            get => m_player is IDiskPlayer p ? p.GetSubtitlesDelay() / 1000000.0 : 0.0;
            set
            {
                if (m_player is IDiskPlayer p)
                    p.SetSubtitlesDelay(Convert.ToInt64(value * 1000000.0));
            }
        }

        /// <summary>
        /// A cached size is reused only when both sides are non-zero; a zero size is queried again
        /// on every read until the engine reports real dimensions.
        /// </summary>
        public Size VideoSize
        {
            get
            {
                if (m_player is null)
                    return new Size(0, 0);

                if (videoSize is Size size && size.Width != 0 && size.Height != 0)
                    return size;

                videoSize = m_player.GetVideoSize(0);
                return videoSize.Value;
            }
        }
        /// <summary>
        /// Reports Stopped when no media is loaded.
        /// </summary>
        public MediaStatus Status => m_media?.State != null ? m_media.State.ToMediaStatus() : MediaStatus.Stopped;
        public bool Seekable => m_player?.IsSeekable == true;
        /// <summary>
        /// Media with a length of 0, such as when VideoDuration catches a failure, cannot be
        /// paused.
        /// </summary>
        public bool Pausable => m_player?.CanPause == true && VideoDuration > 0L;
        /// <summary>
        /// Players without audio control report Full; only left and right channels map to one-sided
        /// balance.
        /// </summary>
        public BalanceMode Balance
        {
            get
            {
                if (m_player is not IAudioPlayer p)
                    return BalanceMode.Full;

                return p.Channel switch
                {
                    AudioChannelType.Left => BalanceMode.Left,
                    AudioChannelType.Right => BalanceMode.Right,
                    _ => BalanceMode.Full
                };
            }
            set
            {
                if (m_player is not IAudioPlayer p)
                    return;

                switch (value)
                {
                    // Any unlisted balance value is applied as stereo, the same as Full.
                    default:
                    case BalanceMode.Full:
                        p.Channel = AudioChannelType.Stereo;
                        break;
                    case BalanceMode.Right:
                        p.Channel = AudioChannelType.Right;
                        break;
                    case BalanceMode.Left:
                        p.Channel = AudioChannelType.Left;
                        break;
                }
            }
        }
        /// <summary>
        /// Fails when the player is not a video player or has no video track; otherwise it returns
        /// true once the snapshot of the first video output has been requested.
        /// </summary>
        public bool TakeScreenShot(string fileName)
        {
            if (m_player is not IVideoPlayer p || p.VideoTrackCount <= 0)
                return false;

            p.TakeSnapShot(0, fileName);

            return true;
        }
        /// <summary>
        /// Chooses a width and height for the frame and passes them to TakeScreenShotCurrentWindow.
        /// With no known size the bounds are used. If either side of the video fits within the
        /// bounds, the video's own size is kept. Otherwise, ratios within 0.01 of each other use
        /// the bounds. Otherwise the wider side is fitted: a 1920×800 frame (2.4) in 1280×720
        /// (≈1.78) gives 1280 × 533.
        /// </summary>
        public void FitVideoToBounds(int boundsWidth, int boundsHeight)
        {
            int width = 0;
            int height = 0;
            var videoSize = VideoSize;
            if (videoSize.IsEmpty)
            {
                width = boundsWidth;
                height = boundsHeight;
            }
            else
            {
                double videoRatio = (double)videoSize.Width / videoSize.Height;
                double boundsRatio = (double)boundsWidth / boundsHeight;
                // The test is either-side: a 1000×2000 frame in 1280×720 bounds keeps 1000×2000
                // because its width fits.
                if (videoSize.Width <= boundsWidth || videoSize.Height <= boundsHeight)
                {
                    width = videoSize.Width;
                    height = videoSize.Height;
                }
                else if (Math.Abs(videoRatio - boundsRatio) < 0.01)
                {
                    width = boundsWidth;
                    height = boundsHeight;
                }
                else if (videoRatio > boundsRatio)
                {
                    width = boundsWidth;
                    // Truncates toward zero: 1280 / 2.4 = 533.33 gives 533.
                    height = (int)(boundsWidth / videoRatio);
                }
                else
                {
                    height = boundsHeight;
                    width = (int)(boundsHeight * videoRatio);
                }
            }
            TakeScreenShotCurrentWindow(width, height);
        }
    }
}
