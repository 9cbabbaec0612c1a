using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Zensatec.Player;
using Size = System.Drawing.Size;

namespace TimerPlaybackKernel
{
    class TimerPlayerKernel : IPlayerKernel, IDisposable, IEventBroker
    {

        #region 播放器进度状态控制


        /// <summary>
        /// 播放器进度状态计时器
        /// </summary>
        private object playerTimer;

        /// <summary>
        /// 播放位置
        /// </summary>
        private int position;
        #endregion

        /// <summary>
        /// 媒体播放结束事件
        /// </summary>
        public event EventHandler MediaEnded;

        public event EventHandler<MediaPlayerTimeChangedEventArgs> TimeChanged;
        public event EventHandler<MediaPlayerPositionChangedEventArgs> PlayerPositionChanged;
        public event EventHandler<MediaDurationChangedEventArgs> DurationChanged;
        public event EventHandler<MediaStateChangedEventArgs> StateChanged;

        protected virtual void OnTimeChanged(MediaPlayerTimeChangedEventArgs e) =>
            this.TimeChanged?.Invoke(this, e);

        protected virtual void OnPlayerPositionChanged(MediaPlayerPositionChangedEventArgs e) =>
            this.PlayerPositionChanged?.Invoke(this, e);

        protected virtual void OnDurationChanged(MediaDurationChangedEventArgs e) =>
            this.DurationChanged?.Invoke(this, e);

        protected virtual void OnStateChanged(MediaStateChangedEventArgs e) =>
            this.StateChanged?.Invoke(this, e);

        protected virtual void OnMediaEnded() => MediaEnded?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// 播放器初始化参数
        /// </summary>
        public PlayerInitParameter InitializeParameter { get; } = new PlayerInitParameter();

        /// <summary>
        /// 从本地路径加载媒体文件
        /// </summary>
        public void LoadMediaFile(string filePath)
        {
            // The timer starts counting as soon as the file is loaded, not when Play is called.
            // Loading again disposes the earlier timer before replacing the field, so only one
            // timer advances the position.
            (playerTimer as Timer)?.Dispose();
            playerTimer = new Timer(PositionTimer, null, 0, 500);
        }

        /// <summary>
        /// 播放网络流媒体
        /// </summary>
        public void LoadNetworkStream(Uri url)
        {
            // Same as a file load: the stream address is not used and position starts advancing at
            // once.
            (playerTimer as Timer)?.Dispose();
            playerTimer = new Timer(PositionTimer, null, 0, 500);
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the TimeChanged and MediaEnded handlers are not called
        /// on the UI thread.
        /// </summary>
        private void PositionTimer(object t)
        {
            // Each tick adds 500 ms, matching the 500 ms timer period, so position tracks wall
            // time from the first tick, which fires at once because the due time is 0.
            position += 500;
            // With VideoDuration at 86,399,000 ms the end branch is reached after 172,798 ticks.
            // Position keeps growing afterwards, so MediaEnded is raised again on every later tick
            // until the timer is stopped.
            if (position < VideoDuration)
            {
                //播放进度改变
                OnTimeChanged(new MediaPlayerTimeChangedEventArgs(position));
            }
            else
            {
                //播放结束
                OnMediaEnded();
            }
        }

        /// <summary>
        /// 从本地路径加载字幕
        /// </summary>
        /// <param name="filePath"></param>
        public void LoadSubtitle(string filePath)
        {
        }

        /// <summary>
        /// 初始化播放器
        /// </summary>
        public bool Initialize()
        {
            return true;
        }

        /// <summary>
        /// 提供方便的方法以确保播放器Native端已初始化完毕
        /// </summary>
        /// <returns>
        /// Item1 : 是否已成功获取句柄
        /// Item2 : 未成功获取句柄时的状态信息
        /// 当Item1为True时，Item2所包含的数据为string.Empty
        /// </returns>
        public Task<(bool result, string reason)> EnsurePlayerStatus()
        {
            return Task.FromResult((true, string.Empty));
        }


        /// <summary>
        /// 播放器的UI界面
        /// </summary>
        public FrameworkElement GetUiElement()
        {
            // A zero-size canvas gives the host an element to place while nothing is drawn.
            return new Canvas {Width = 0, Height = 0};
        }

        /// <summary>
        /// 开始播放
        /// </summary>
        public void Play()
        {
            // Play reports duration and state only after a load has created the timer. Before any
            // load, or after Dispose, it does nothing.
            if (playerTimer != null)
            {
                if (Status == MediaStatus.Stopped)
                {
                    ((Timer)playerTimer).Change(0, 500);
                }
                //播放时间
                OnDurationChanged(new MediaDurationChangedEventArgs(VideoDuration));
                Status = MediaStatus.Playing;
                OnStateChanged(new MediaStateChangedEventArgs(MediaStatus.Playing));
            }
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        public void Pause()
        {

        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public void Stop()
        {
            // Stop halts the timer and reports the state. Play restarts the timer.
            (playerTimer as Timer)?.Change(Timeout.Infinite, Timeout.Infinite);
            Status = MediaStatus.Stopped;
            OnStateChanged(new MediaStateChangedEventArgs(MediaStatus.Stopped));
        }

        /// <summary>
        /// 设置视频宽高比
        /// </summary>
        public void SetAspectRatio(double aspectRatio)
        {

        }

        /// <summary>
        /// 获取字幕列表
        /// </summary>
        public List<TrackInfo> GetSubtitleList()
        {
            return new List<TrackInfo>();
        }

        /// <summary>
        /// 字幕轨道ID
        /// </summary>
        public int SubtitleId { get; set; }

        /// <summary>
        /// 进度
        /// </summary>
        public float Position { get; set; }

        /// <summary>
        /// 音量
        /// </summary>
        public int Volume { get; set; }

        /// <summary>
        /// 视频时长
        /// </summary>
        public virtual long VideoDuration => 1000 * 60 * 60 * 24 - 1000;

        /// <summary>
        /// 视频尺寸
        /// </summary>
        public Size VideoSize
        {
            get => new Size(640, 480);
            set { }
        }


        /// <summary>
        /// 播放状态
        /// </summary>
        public MediaStatus Status { get; private set; }

        /// <summary>
        /// Change with infinite due time and period stops the timer from firing again. The timer
        /// itself is not disposed here. Resetting position makes the
        /// next load count from zero again.
        /// </summary>
        public void Dispose()
        {
            if (playerTimer != null)
            {
                ((Timer)playerTimer).Change(Timeout.Infinite, Timeout.Infinite);
            }
            playerTimer = null;
            position = 0;
        }

        /// <summary>
        /// 是否可以精确拖动进度条
        /// </summary>
        public bool Seekable => false;

        /// <summary>
        /// 是否可以暂停播放
        /// </summary>
        public bool Pausable => false;

        /// <summary>
        /// 字幕延迟，单位秒
        /// </summary>
        public double SubtitleDelay { get; set; }

        /// <summary>
        /// 音频延迟，单位秒
        /// </summary>
        public double AudioDelay { get; set; }

        /// <summary>
        /// 播放速度
        /// </summary>
        public float PlaybackRate
        {
            get => 1;
            set { }
        }

        /// <summary>
        /// 视频轨道ID
        /// </summary>
        public int VideoTrackIndex
        {
            get => 0;
            set { }
        }

        /// <summary>
        /// 音频轨道ID
        /// </summary>
        public int AudioTrackIndex
        {
            get => 0;
            set { }
        }


        /// <summary>
        /// 支持加载字幕
        /// </summary>
        public bool SupportLoadSubtitle { get; set; }

        /// <summary>
        /// 左右声道平衡模式
        /// </summary>
        public BalanceMode Balance
        {
            get => BalanceMode.Full;
            set { }
        }

        /// <summary>
        /// 获取音轨列表
        /// </summary>
        public List<TrackInfo> GetAudioTrackList()
        {
            // Reports a single placeholder track with Id 0, which agrees with AudioTrackIndex
            // always returning 0.
            var audioTracks = new List<TrackInfo>(1);
            TrackInfo trackInfo = new TrackInfo {Id = 0};
            trackInfo.Name = "Unknown";
            audioTracks.Add(trackInfo);
            return audioTracks;
        }

        /// <summary>
        /// 下一帧（已暂停状态下）
        /// </summary>
        public void NextFrame()
        {

        }

    }
}
