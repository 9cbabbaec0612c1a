/*
 * Wraps a VLC-based player behind IPlayerKernel. Initialize builds the media-player factory from
 * option strings. LoadMediaFile or LoadNetworkStream then replace the current player and media,
 * and forward the library's events as this class's own events. GetUiElement sizes the render
 * surface and hands the player's custom renderer to a WPF VideoContainer. Calls must come in
 * order: Initialize before any load, because loading uses mediaFactory, and a load before
 * GetUiElement, which reads player. Dispose, which Stop and the media-ended event both call, tears
 * everything down, including the factory, so playing again needs Initialize and a new load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using Declarations;
using Declarations.Events;
using Declarations.Media;
using Declarations.Players;
using Implementation;
using Torlatro.VideoImageSource;
using System.Threading;


namespace Zensatec.Player.VlcPlayer
{
    public class VlcPlayerKernel : IPlayerKernel,Zensatec.EventService.IEventBroker
    {
        /// <summary>
        /// The factory is created only by Initialize and nulled by Dispose; player and currentMedia
        /// are replaced on each load and are the state nearly every member below checks first.
        /// </summary>
        IMediaPlayerFactory mediaFactory = null;
        IVideoPlayer player = null;
        IMedia currentMedia = null;
        PlayerInitParameter initparam = new PlayerInitParameter();
        string currentFilePath = null;
        VideoContainer rendererControl = null;
        #region 接口实现

        /// <summary>
        /// Teardown is ordered: stop the player, wait for the media to settle, then dispose media,
        /// player and factory in turn. The audio track cache is reset so the next SwitchAudioTrack
        /// re-reads the track list.
        /// </summary>
        public void Dispose()
        {
            audioTrackIndexList = null;
            audioTrackIndex = 1;
            //首先停止播放
            if (player != null)
            {
                player.Stop();
            }
            //如果此时文件没有停止播放，等待其停止后再释放资源
            if (currentMedia != null)
            {
                // Blocks the calling thread, polling every 300 ms, until the media has left every
                // active state; only then is it disposed.
                while ((currentMedia.State == MediaState.Opening) || (currentMedia.State == MediaState.Buffering) || (currentMedia.State == MediaState.Paused) || (currentMedia.State == MediaState.Playing))
                {
                    System.Threading.Thread.Sleep(300);
                }
                currentMedia.Dispose();
                currentMedia = null;
            }
            if (player != null)
            {
                player.Dispose();
                player = null;
            }
            if (mediaFactory != null)
            {
                mediaFactory.Dispose();
                mediaFactory = null;
            }
            if (rendererControl != null)
            {
                // Flags the container as stopped before the kernel drops its reference, so the
                // detached control knows no more frames are coming.
                rendererControl.IsStopped = true;
            }
            rendererControl = null;
        }

        #region 事件定义

        /// <summary>
        /// 一个媒体文件播放完成
        /// </summary>
        public event EventHandler MediaEnded;
        /// <summary>
        /// Dispose runs before subscribers are notified, so MediaEnded handlers already see a
        /// kernel with no player, media or factory.
        /// </summary>
        protected virtual void OnMediaEnded()
        {
            Dispose();
            if (MediaEnded != null)
                MediaEnded(this, EventArgs.Empty);
        }

        /// <summary>
        /// 文件播放时间变更
        /// </summary>
        public event EventHandler<MediaPlayerTimeChangedEventArgs> TimeChanged;
        protected virtual void OnTimeChanged(MediaPlayerTimeChangedEventArgs e)
        {
            if (TimeChanged != null)
                TimeChanged(this, e);
        }

        /// <summary>
        /// 文件播放位置变更
        /// </summary>
        public event EventHandler<MediaPlayerPositionChangedEventArgs> PlayerPositionChanged;
        protected virtual void OnPlayerPositionChanged(MediaPlayerPositionChangedEventArgs e)
        {
            if (PlayerPositionChanged != null)
                PlayerPositionChanged(this, e);
        }

        /// <summary>
        /// 文件持续时间变更
        /// </summary>
        public event EventHandler<MediaDurationChangedEventArgs> DurationChanged;
        protected virtual void OnDurationChanged(MediaDurationChangedEventArgs e)
        {
            if (DurationChanged != null)
                DurationChanged(this, e);
        }

        /// <summary>
        /// 文件状态变更
        /// </summary>
        public event EventHandler<MediaStateChangedEventArgs> StateChanged;
        protected virtual void OnStateChanged(MediaStateChangedEventArgs e)
        {
            if (StateChanged != null)
                StateChanged(this, e);
        }

        #endregion

        /// <summary>
        /// Returns the same instance each time; options must be set on it before Initialize, which
        /// is where they are read.
        /// </summary>
        public PlayerInitParameter InitializeParameter
        {
            get
            {
                return initparam;
            }
        }

        /// <summary>
        /// 载入文件
        /// </summary>
        /// <param name="filePath"></param>
        public void LoadMediaFile(string filePath)
        {
            // The previous player is unsubscribed, stopped and disposed before an IDiskPlayer is
            // created. That player type is what lets the track, subtitle and delay members below
            // do anything. Media event handlers are attached after Open and Parse(true).
            currentFilePath = filePath;
            ReleasePlayer();
            player = mediaFactory.CreatePlayer<IDiskPlayer>();
            BindPlayerEvents();
            //如果存在当前媒体文件，释放资源
            if (currentMedia != null)
            {
                currentMedia.Dispose();
            }

            currentMedia = mediaFactory.CreateMedia<IMediaFromFile>(currentFilePath);
            player.Open(currentMedia);

            currentMedia.Parse(true);
            currentMedia.Events.DurationChanged += new EventHandler<MediaDurationChange>(Events_DurationChanged);
            currentMedia.Events.StateChanged += new EventHandler<MediaStateChange>(Events_StateChanged);
        }

        /// <summary>
        /// Handlers are removed with fresh delegate instances, which works because delegate
        /// equality compares target and method. After this the replaced player no longer forwards
        /// events to this kernel's subscribers.
        /// </summary>
        private void ReleasePlayer()
        {
            if (player == null)
            {
                return;
            }
            player.Events.MediaEnded -= new EventHandler(Events_MediaEnded);
            player.Events.TimeChanged -= new EventHandler<MediaPlayerTimeChanged>(Events_TimeChanged);
            player.Events.PlayerPositionChanged -= new EventHandler<MediaPlayerPositionChanged>(Events_PlayerPositionChanged);
            player.Stop();
            player.Dispose();
            player = null;
        }

        /// <summary>
        /// Must be called after each new player is created, since ReleasePlayer has removed these
        /// handlers from the previous one.
        /// </summary>
        private void BindPlayerEvents()
        {
            player.Events.MediaEnded += new EventHandler(Events_MediaEnded);
            player.Events.TimeChanged += new EventHandler<MediaPlayerTimeChanged>(Events_TimeChanged);
            player.Events.PlayerPositionChanged += new EventHandler<MediaPlayerPositionChanged>(Events_PlayerPositionChanged);
        }

        /// <summary>
        /// Creates a plain IVideoPlayer rather than an IDiskPlayer. For streams, the audio track,
        /// subtitle index, subtitle list and subtitle delay members therefore fall back to their
        /// defaults. currentFilePath is left unchanged here.
        /// </summary>
        public void LoadNetworkStream(Uri url)
        {
            ReleasePlayer();
            player = mediaFactory.CreatePlayer<IVideoPlayer>();
            BindPlayerEvents();
            //如果存在当前媒体文件，释放资源
            if (currentMedia != null)
            {
                currentMedia.Dispose();
            }

            currentMedia = mediaFactory.CreateMedia<IMedia>(url.ToString());
            player.Open(currentMedia);

            currentMedia.Parse(true);
            currentMedia.Events.DurationChanged += new EventHandler<MediaDurationChange>(OnMediaDurationChanged);
            currentMedia.Events.StateChanged += new EventHandler<MediaStateChange>(OnMediaStateChanged);
        }

        /// <summary>
        /// 设置字幕文件
        /// </summary>
        public void LoadSubtitle(string subtitleFilePath)
        {
            // Has no effect until a load has created a player.
            if (player != null)
            {
                player.SetSubtitleFile(subtitleFilePath);
            }
        }

        /// <summary>
        /// 初始化Vlc控件
        /// </summary>
        public void Initialize()
        {
            // Options are handed to MediaPlayerFactory as-is; the base list is always present, and
            // the flags from initparam append more below.
            List<string> param = new List<string>()
                                     {
                                         "/ll",
                                         "640",
                                         "--network-caching",
                                         "100",
                                          "--plugin-path",
                                         "./",
                                         ":logo-color=16188883",
                                         ":net-caching=0",
                                         ":sout-udp-caching=100",
                                         ":shell",
                                         ":snapshot-prefix=vlcsnap-",
                                         ":snapshot-format=png"
                                     };
            //启用硬件解码
            if (initparam.EnableHardwareAcceleration)
                param.Add(":codec=avcodec");
            //未启用安全模式时追加的参数
            if (!initparam.EnableSafeMode)
            {
                param.AddRange(new[] { ":no-plugins-cache", ":no-ignore-config", ":no-mouse-events", ":no-keyboard-events" });
            }

            //字幕自动发现
            if (initparam.EnableSubtitleAutoDetection)
            {
                param.Add(":sub-autodetect-file");
                // The fuzzy level is appended to the option text by string concatenation of
                // initparam.SubtitleAutoDetectLevel.
                param.Add(":sub-autodetect-fuzzy=" + initparam.SubtitleAutoDetectLevel);
            }

            //如果不经过这一步，会出现无法播放的问题                    
            if (mediaFactory != null)
            {
                // Any earlier factory is disposed before a new one is built, so repeated
                // Initialize calls never leave two factories alive.
                mediaFactory.Dispose();
                mediaFactory = null;
            }
            mediaFactory = new MediaPlayerFactory(param.ToArray(), false, false);
            // A player made from the old factory is discarded here, so a load must follow
            // Initialize before playback.
            if (player != null)
            {
                player.Dispose();
                player = null;
            }
        }

        /// <summary>
        /// 获得载入到播放器的UI控件
        /// </summary>
        /// <returns></returns>
        public FrameworkElement GetUiElement()
        {
            // Sets the renderer helper's video size before the container is built.
            // player.CustomRendererEx is dereferenced directly, so a load must have happened
            // first.
            SetVideoSurfaceSize(initparam.maxSurfaceWidth, initparam.maxSurfaceHeight);
            rendererControl = new VideoContainer();
            rendererControl.Initialize(player.CustomRendererEx);
            return rendererControl;
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            // Silently ignored when nothing is loaded.
            if (player != null && currentMedia != null)
            {
                player.Play();
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            // Pausable also requires a positive duration, so media whose length reads as 0 is
            // never paused here.
            if (player != null && player.IsPlaying && Pausable)
            {
                player.Pause();
            }
        }

        /// <summary>
        /// 停止
        /// </summary>

        public void Stop()
        {
            // Not a resumable stop: it runs the full Dispose, including the factory, so playing
            // again needs Initialize and a load.
            Dispose();
        }

        /// <summary>
        /// 在播放时切换横纵比
        /// </summary>
        /// <param name="ratio"></param>
        public void SetAspectRatio(double ratio)
        {
            // A ratio within 0.001 of zero asks for the video's native proportion; for example,
            // 1920x1080 gives 1920/1080 ≈ 1.778. Uses rendererControl, so GetUiElement must have
            // run.
            if (Math.Abs(ratio) < 0.001)//If Ratio Is 0 Means We Want defalut porpotion
            {
                System.Drawing.Size videoSize = VideoSize;
                rendererControl.SetAspectRatio(System.Convert.ToDouble(videoSize.Width) /
                                                System.Convert.ToDouble(videoSize.Height));
            }
            else
                rendererControl.SetAspectRatio(ratio);
            // Raises a size-changed event with the container's current RenderSize so it lays
            // itself out again with the new ratio.
            rendererControl.RaiseSizeChangedEvent(new SizeChangedInfo(rendererControl, rendererControl.RenderSize, false, false));
        }


        /// <summary>
        /// Cached track ids read on the first switch and cleared by Dispose. audioTrackIndex is a
        /// position in this list, not a track id, and it starts at 1.
        /// </summary>
        List<int> audioTrackIndexList = null;
        int audioTrackIndex = 1;
        /// <summary>
        /// 声音轨道切换
        /// </summary>
        public void SwitchAudioTrack()
        {
            if (player == null)
            {
                return;
            }
            // Only an IDiskPlayer exposes audio tracks, so stream players are ignored.
            var diskPlayer = player as IDiskPlayer;
            if (diskPlayer == null)
            {
                return;
            }

            if (audioTrackIndexList == null)
            {
                audioTrackIndexList = new List<int>();
                audioTrackIndexList.AddRange(diskPlayer.AudioTracksInfo.Select(e => e.Id));
            }

            // Positions 1..Count-1 are cycled and position 0 is never selected, so two or fewer
            // entries leave nothing to cycle.
            if (audioTrackIndexList.Count <= 2)
            {
                return;
            }

            // With 4 ids, starting from 1, successive calls select positions 2, 3, then wrap to 1.
            if (audioTrackIndex == audioTrackIndexList.Count - 1)
            {
                audioTrackIndex = 1;
            }
            else
            {
                audioTrackIndex = audioTrackIndex + 1;
            }

            diskPlayer.AudioTrack = audioTrackIndexList[audioTrackIndex];
        }

        /// <summary>
        /// 获取内嵌字幕列表
        /// </summary>
        /// <returns></returns>
        public List<TrackInfo> GetSubtitleList()
        {
            if (player == null)
            {
                return new List<TrackInfo>();
            }
            var diskPlayer = player as IDiskPlayer;
            if (diskPlayer == null)
            {
                return new List<TrackInfo>();
            }

            var subtitleList = diskPlayer.SubtitleTracksInfo;
            if (subtitleList == null)
            {
                return new List<TrackInfo>();
            }

            // Returns an empty list, never null, in every fallback case. A track named "Disable"
            // in any letter case is shown with the Chinese label instead.
            return subtitleList.Select(e => new TrackInfo()
            {
                Id = e.Id,
                Name = e.Name.Equals("Disable", StringComparison.InvariantCultureIgnoreCase) ? "禁用字幕" : e.Name
            }).ToList();
        }

        /// <summary>
        /// 切换图像选项
        /// </summary>
        /// <param name="enableOptimize"></param>
        public void SwitchGraphicOptimize(bool enableOptimize)
        {
            if (player == null)
            {
                return;
            }

            // Disabling only switches the adjust filter off; the values set below stay in place
            // for the next enable.
            if (!enableOptimize)
            {
                player.Adjust.Enabled = false;
                return;
            }
            // Enabling applies fixed values of contrast 1.1, brightness 1.0, hue 0, saturation 1.2
            // and gamma 1.0, then turns the filter on last.
            player.Adjust.Contrast = 1.1f;
            player.Adjust.Brightness = 1.0f;
            player.Adjust.Hue = 0;
            player.Adjust.Saturation = 1.2f;
            player.Adjust.Gamma = 1.0f;
            player.Adjust.Enabled = true;
        }

        #endregion

        #region 属性信息

        /// <summary>
        /// 字幕索引信息
        /// </summary>
        public int SubtitleIndex
        {
            get
            {
                // Reads 0, and writes are dropped, whenever there is no player or it is not an
                // IDiskPlayer.
                if (player == null)
                {
                    return 0;
                }
                var diskPlayer = player as Declarations.Players.IDiskPlayer;
                if (diskPlayer == null)
                {
                    return 0;
                }
                return diskPlayer.SubTitle;
            }
            set
            {
                if (player == null)
                {
                    return;
                }
                var diskPlayer = player as Declarations.Players.IDiskPlayer;
                if (diskPlayer == null)
                {
                    return;
                }
                diskPlayer.SubTitle = value;
            }
        }
        /// <summary>
        /// 播放位置
        /// </summary>
        public float Position
        {
            get
            {
                if (player == null)
                {
                    return 0;
                }
                // A fraction of the media length, from 0 to 1.
                return player.Position;
            }
            set
            {
                // Writes are ignored when nothing is loaded or the player cannot seek; otherwise
                // the value is clamped, for example 1.3 to 1 and -0.2 to 0.
                if (player == null || (!player.IsSeekable) || currentMedia == null)
                {
                    return;
                }
                var position = value;
                if (position < 0)
                {
                    position = 0;
                }
                if (position > 1)
                {
                    position = 1;
                }
                player.Position = position;
            }
        }

        /// <summary>
        /// 音量大小
        /// </summary>
        public int Volume
        {
            get
            {
                if (player == null)
                {
                    return 0;
                }
                // The public scale is 0–100 and the player's scale is that times 1.4. A stored 70
                // reads as 50, and Convert.ToInt32 rounds to the nearest integer.
                return Convert.ToInt32(player.Volume / 1.4);
            }
            set
            {
                // Clamped to 0–100 first, then scaled: 100 becomes 140 and 33 becomes 46.2, stored
                // as 46, which reads back as 33.
                var volume = value;
                if (volume < 0)
                {
                    volume = 0;
                }
                if (volume > 100)
                {
                    volume = 100;
                }
                if (player != null)
                {
                    player.Volume = Convert.ToInt32(volume * 1.4);
                }
            }
        }

        /// <summary>
        /// 倍速播放
        /// </summary>
        public float PlaybackRate
        {
            get
            {
                // Reads 1.0 when no player exists.
                if (player == null)
                {
                    return 1.0f;
                }
                return player.PlaybackRate;
            }
            set
            {
                if (player == null)
                {
                    return;
                }
                var rate = value;
                // Clamped to the range 0.3–4; for example, 6 becomes 4 and 0.1 becomes 0.3.
                if (rate > 4)
                {
                    rate = 4.0f;
                }

                if (rate < 0.3)
                {
                    rate = 0.3f;
                }
                player.PlaybackRate = rate;
            }
        }

        /// <summary>
        /// 当前文件的时间
        /// </summary>
        public long VideoDuration
        {
            get
            {
                // Any exception from reading Length is reported as 0, which also makes Pausable
                // false.
                try
                {
                    if (player != null)
                    {
                        return player.Length;
                    }
                    return 0;
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 字幕延迟
        /// </summary>
        public double SubtitleDelay
        {
            get
            {
                if (player != null)
                {
                    var diskPlayer = player as Declarations.Players.IDiskPlayer;
                    if (diskPlayer != null)
                    {
                        // The player's delay is stored at 1,000,000 times this property's value:
                        // 1.5 here is written as 1,500,000 and read back by dividing.
                        return diskPlayer.SubTitleDelay / 1000000.0;
                    }
                }
                return 0;
            }
            set
            {
                if (player != null)
                {
                    var diskPlayer = player as Declarations.Players.IDiskPlayer;
                    if (diskPlayer != null)
                    {
                        diskPlayer.SubTitleDelay = System.Convert.ToInt64(value * 1000000.0);
                    }
                }
            }
        }

        /// <summary>
        /// 播放视频的分辨率大小
        /// </summary>
        public System.Drawing.Size VideoSize
        {
            get
            {
                // Size of video track 0; reads (0,0) without a player, which SetVideoSurfaceSize
                // treats as unknown.
                return player != null ? player.GetVideoSize(0) : new System.Drawing.Size(0, 0);
            }
        }

        /// <summary>
        /// 播放状态
        /// </summary>
        public MediaStatus Status
        {
            get
            {
                // Derived from the media's state, not the player's; reads Stopped when no media is
                // loaded.
                if (currentMedia != null)
                {
                    return currentMedia.State.ToMediaStatus();
                }
                return MediaStatus.Stopped;
            }
        }

        public bool Seekable
        {
            // Unlike most members, this reads player with no null check, so it needs a loaded
            // player.
            get { return player.IsSeekable; }
        }

        /// <summary>
        /// 是否允许暂停
        /// </summary>
        public bool Pausable
        {
            // Also dereferences player directly and requires a positive VideoDuration.
            get { return player.CanPause && VideoDuration > 0; }
        }

        #endregion
        /// <summary>
        /// Fits the video into the maximum box while keeping its proportion, then passes the result
        /// to the renderer helper. An unknown size takes the whole box. Video that already fits
        /// keeps its native size. A ratio within 0.01 of the box's ratio fills the box.
        /// </summary>
        public void SetVideoSurfaceSize(int maxSurfaceWidth, int maxSurfaceHeight)
        {
            int polishedWidth = 0;
            int polishedHeight = 0;

            System.Drawing.Size originalVideoSize = VideoSize;

            if (originalVideoSize.IsEmpty)
            {
                polishedWidth = maxSurfaceWidth;
                polishedHeight = maxSurfaceHeight;
            }
            else
            {
                double originalRatio = (double)originalVideoSize.Width / (double)originalVideoSize.Height;
                double maxRatio = (double)maxSurfaceWidth / (double)maxSurfaceHeight;
                if ((originalVideoSize.Width <= maxSurfaceWidth) && (originalVideoSize.Height <= maxSurfaceHeight))
                {
                    polishedWidth = originalVideoSize.Width;
                    polishedHeight = originalVideoSize.Height;
                }
                else if (Math.Abs(originalRatio - maxRatio) < 0.01)
                {
                    polishedWidth = maxSurfaceWidth;
                    polishedHeight = maxSurfaceHeight;
                }
                else
                {
                    // Wider than the box pins the width, taller pins the height. For example,
                    // 1920x1080 into 1280x1024: 1.778 > 1.25, so the result is 1280 wide and
                    // (int)(1280/1.778) = 720 high.
                    if (originalRatio > maxRatio)
                    {
                        polishedWidth = maxSurfaceWidth;
                        polishedHeight = (int)(maxSurfaceWidth / originalRatio);
                    }
                    else
                    {
                        polishedHeight = maxSurfaceHeight;
                        polishedWidth = (int)(maxSurfaceHeight * originalRatio);
                    }
                }
            }

            MemoryRendererExHelper.SetVideo(polishedWidth, polishedHeight);
        }

        /// <summary>
        /// Each handler from here on translates a library event into this kernel's own event-args
        /// type; states go through ToMediaStatus.
        /// </summary>
        private void Events_DurationChanged(object sender, MediaDurationChange e)
        {
            OnDurationChanged(new MediaDurationChangedEventArgs(e.NewDuration));
        }

        private void Events_StateChanged(object sender, MediaStateChange e)
        {
            OnStateChanged(new MediaStateChangedEventArgs(e.NewState.ToMediaStatus()));
        }

        private void Events_MediaEnded(object sender, EventArgs e)
        {
            OnMediaEnded();
        }

        private void Events_TimeChanged(object sender, MediaPlayerTimeChanged e)
        {
            OnTimeChanged(new MediaPlayerTimeChangedEventArgs(e.NewTime));
        }

        private void Events_PlayerPositionChanged(object sender, MediaPlayerPositionChanged e)
        {
            OnPlayerPositionChanged(new MediaPlayerPositionChangedEventArgs(e.NewPosition));
        }

        /// <summary>
        /// Used for network streams; it behaves the same as Events_DurationChanged, as
        /// OnMediaStateChanged does for Events_StateChanged.
        /// </summary>
        private void OnMediaDurationChanged(object sender, MediaDurationChange e)
        {
            OnDurationChanged(new MediaDurationChangedEventArgs(e.NewDuration));
        }

        private void OnMediaStateChanged(object sender, MediaStateChange e)
        {
            OnStateChanged(new MediaStateChangedEventArgs(e.NewState.ToMediaStatus()));
        }
    }
}
