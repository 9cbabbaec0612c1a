/*
 * Wraps a LibVLC-based WPF player as the application's playback kernel. Initialize must run first:
 * it builds the startup options, creates the VlcPlayer and the ThreadSeparatedImage that shows its
 * frames, and relays the player's time, position, length and state events through this class's own
 * events. GetUiElement wraps that image in a video container, which SetAspectRatio later resizes.
 * Nearly every other member forwards to the player and returns a neutral value or does nothing
 * once vlcPlayer is null. Stop and Dispose both clear that field, so Initialize must run again
 * before playback can resume.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Zensatec.Player;
using Zensatec.Player.VlcPlayer2;
using Meta.Vlc;
using Meta.Vlc.Interop.Media;
using Meta.Vlc.Interop.MediaPlayer;
using Meta.Vlc.Wpf;
using AudioDevice = Zensatec.Player.AudioDevice;
using Size = System.Drawing.Size;
using TrackInfo = Zensatec.Player.TrackInfo;

namespace VlcPlayerKernel
{
    /// <summary>
    /// VLCを使用する内核。
    /// </summary>
    internal class VlcPlayerKernel2 : IPlayerKernel, IDisposable, IEventBroker, ISwitchAudio, ITakeScreenshot
    {
        /// <summary>
        /// Created in Initialize and set to null by Dispose; each member checks it before use.
        /// </summary>
        private VlcPlayer vlcPlayer;
        /// <summary>
        /// Image that shows the player's video frames. Its Source follows the player's VideoSource
        /// through the handler added in Initialize.
        /// </summary>
        private ThreadSeparatedImage vlcImage;
        /// <summary>
        /// Replaced on every GetUiElement call, so SetAspectRatio always works on the most recently
        /// returned container.
        /// </summary>
        private VideoContainerForVlcKernel2 videoContainer;

        public VideoContainerForVlcKernel2 GetVideoContainer()
        {
            return videoContainer;
        }

        public void SetVideoContainer(VideoContainerForVlcKernel2 d)
        {
            videoContainer = d;
        }

        #region IDisposable

        /// <summary>
        /// Only the player is disposed; the image and container are simply dropped. Subscribers to
        /// this class's events stay attached.
        /// </summary>
        public void Dispose()
        {
            vlcPlayer?.Dispose();
            vlcPlayer = null;
            vlcImage = null;
            videoContainer = null;
        }

        #endregion IDisposable

        #region IEventBroker

        /// <summary>
        /// 再生終了。
        /// </summary>
        public event EventHandler MediaEnded;

        /// <summary>
        /// 再生時間変更。
        /// </summary>
        public event EventHandler<MediaPlayerTimeChangedEventArgs> TimeChanged;

        /// <summary>
        /// 再生位置変更。
        /// </summary>
        public event EventHandler<MediaPlayerPositionChangedEventArgs> PlayerPositionChanged;

        /// <summary>
        /// 再生長取得。
        /// </summary>
        public event EventHandler<MediaDurationChangedEventArgs> DurationChanged;

        /// <summary>
        /// 再生状態変更。
        /// </summary>
        public event EventHandler<MediaStateChangedEventArgs> StateChanged;

        #endregion IEventBroker

        /// <summary>
        /// 初始化参数。
        /// </summary>
        public PlayerInitParameter InitializeParameter { get; } = new PlayerInitParameter();

        /// <summary>
        /// 使用媒体文件路径加载视频。
        /// </summary>
        /// <param name="path">视频文件路径。</param>
        public void LoadMediaFile(string path)
        {
            // Options are added only after LoadMedia, in a fixed order: the optional custom
            // option, then four fixed ones, then the proxy option last. With no player, every call
            // here does nothing.
            vlcPlayer?.LoadMedia(path);
            if (InitializeParameter.UseCustomMediaOptions)
            {
                vlcPlayer?.AddOption(new[] { "" });
            }

            vlcPlayer?.AddOption(new[] { "" });
            vlcPlayer?.AddOption(new[] { "" });
            vlcPlayer?.AddOption(new[] { "" });
            vlcPlayer?.AddOption(new[] { "" });

            // A null or empty ProxyUrl skips the proxy option. Any other value must be an absolute
            // URI, or the Uri constructor throws.
            if (!string.IsNullOrEmpty(InitializeParameter.ProxyUrl))
            {
                string proxy = new Uri(InitializeParameter.ProxyUrl).Authority;
                vlcPlayer?.AddOption(new[] { "" + proxy });
            }
        }

        /// <summary>
        /// 使用URL加载视频流。
        /// </summary>
        /// <param name="uri">URL。</param>
        public void LoadNetworkStream(Uri uri)
        {
            // Network streams get the same option sequence as local files, including the proxy
            // option.
            vlcPlayer?.LoadMedia(uri);
            if (InitializeParameter.UseCustomMediaOptions)
            {
                vlcPlayer?.AddOption(new[] { "" });
            }

            vlcPlayer?.AddOption(new[] { "" });
            vlcPlayer?.AddOption(new[] { "" });
            vlcPlayer?.AddOption(new[] { "" });
            vlcPlayer?.AddOption(new[] { "" });

            if (!string.IsNullOrEmpty(InitializeParameter.ProxyUrl))
            {
                string proxy = new Uri(InitializeParameter.ProxyUrl).Authority;
                vlcPlayer?.AddOption(new[] { "" + proxy });
            }
        }

        /// <summary>
        /// 加载字幕。
        /// </summary>
        /// <param name="path">路径。</param>
        public void LoadSubtitle(string path)
        {
            vlcPlayer?.VlcMediaPlayer.SetSubtitleFile(path);
        }

        /// <summary>
        /// 初始化内核。
        /// </summary>
        /// <returns></returns>
        public bool Initialize()
        {
            // One entry depends on EnableHardwareAcceleration. The list is passed to
            // vlcPlayer.Initialize as an array, and the player keeps it.
            var vlcOptions = new List<string>
            {
                "",
                "",
                "",
                InitializeParameter.EnableHardwareAcceleration ? "" : "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                ""
            };
            // Custom caching appends two more entries; the second ends with CachingTime as a
            // decimal string, so 1500 gives text ending in "1500".
            if (InitializeParameter.UseCustomCaching)
            {
                vlcOptions.Add("");
                int cachingTime = InitializeParameter.CachingTime;
                vlcOptions.Add("" + cachingTime.ToString());
            }

            // Set inside the DispatchHelper callback and read after DispatchHelper.Invoke returns.
            // A library load failure turns it false, and the method then returns without wiring
            // any events.
            bool succeeded = true;
            DispatchHelper.Invoke(() =>
            {
                // The image and the player are both created inside the same callback, so they
                // exist together before the VideoSource binding below.
                vlcImage = new ThreadSeparatedImage
                {
                    Stretch = Stretch.Fill
                };
                vlcPlayer = new VlcPlayer(true)
                {
                    CreateMode = PlayerCreateMode.NewVlcInstance,
                    EndBehavior = EndBehavior.Stop
                };

                // The player was just created, so this only skips native initialization when it
                // already reports a media player.
                if (!HasVlcMedia)
                {
                    try
                    {
                        vlcPlayer.Initialize(AppDomain.CurrentDomain.BaseDirectory, vlcOptions.ToArray());
                    }
                    catch (LibVlcLoadLibraryException)
                    {
                        // A failure to load the native library is reported to the user here and
                        // ends the callback early. Any other exception from Initialize propagates.
                        MessageBox.Show(@"Cannot load VideoLan。", @"Error", MessageBoxButton.OK,
                            MessageBoxImage.Hand);
                        succeeded = false;
                        return;
                    }
                }

                vlcImage.Source = vlcPlayer.VideoSource;
                // When the player swaps its video source, the image is updated through
                // DispatchHelper. The null check covers an image already released by Dispose or
                // Stop.
                vlcPlayer.VideoSourceChanged += (sender, eventArgs) =>
                {
                    DispatchHelper.Invoke(() =>
                    {
                        if (vlcImage != null)
                        {
                            vlcImage.Source = eventArgs.NewVideoSource;
                        }
                    }, DispatcherPriority.Normal);
                };
            }, DispatcherPriority.Normal);

            if (!succeeded) return false;

            // Each relay checks vlcPlayer first because Stop and Dispose can clear it while native
            // events are still arriving. Times are converted from TimeSpan to whole milliseconds.
            vlcPlayer.TimeChanged += (sender, eventArgs) =>
            {
                if (vlcPlayer == null) return;
                TimeChanged?.Invoke(sender, new MediaPlayerTimeChangedEventArgs((long)vlcPlayer.Time.TotalMilliseconds));
            };
            vlcPlayer.PositionChanged += (sender, eventArgs) =>
            {
                if (vlcPlayer == null) return;
                PlayerPositionChanged?.Invoke(sender, new MediaPlayerPositionChangedEventArgs(vlcPlayer.Position));
            };
            vlcPlayer.LengthChanged += (sender, eventArgs) =>
            {
                if (vlcPlayer == null) return;
                DurationChanged?.Invoke(sender, new MediaDurationChangedEventArgs((long)vlcPlayer.Length.TotalMilliseconds));
            };
            // Status is read fresh from the player. A transition to Ended raises StateChanged
            // first and then MediaEnded.
            vlcPlayer.StateChanged += (sender, eventArgs) =>
            {
                StateChanged?.Invoke(sender, new MediaStateChangedEventArgs(Status));
                if (Status == MediaStatus.Ended)
                {
                    MediaEnded?.Invoke(sender, EventArgs.Empty);
                }
            };

            return succeeded;
        }

        /// <summary>
        /// Has no checks and always returns an already completed task holding (true, empty string).
        /// </summary>
        public Task<(bool, string)> EnsurePlayerStatus()
        {
            return Task.FromResult((true, string.Empty));
        }

        /// <summary>
        /// 播放器是否已加载VLC媒体播放器。
        /// </summary>
        public bool HasVlcMedia => vlcPlayer?.VlcMediaPlayer != null;

        /// <summary>
        /// 显示视频的画面控件。此控件就在一个Image内。
        /// </summary>
        /// <returns></returns>
        public FrameworkElement GetUiElement()
        {
            // Each call builds a new container around the same image and stores it, replacing the
            // previous one.
            SetVideoContainer(new VideoContainerForVlcKernel2(vlcImage));
            return GetVideoContainer();
        }

        /// <summary>
        /// 开始播放。
        /// </summary>
        public void Play()
        {
            vlcPlayer?.Play();
        }

        /// <summary>
        /// 暂停播放。
        /// </summary>
        public void Pause()
        {
            vlcPlayer?.Pause();
        }

        /// <summary>
        /// 停止播放。
        /// </summary>
        public void Stop()
        {
            // Without a loaded media player, nothing happens and no event is raised.
            if (!HasVlcMedia) return;

            vlcPlayer?.Stop();
            // Stopping also disposes the player and clears the image and container. After this,
            // members return defaults until Initialize runs again.
            Dispose();
            // Raised directly with Ended because the player is gone and Status would now report
            // NothingSpecial. MediaEnded is not raised on this path.
            StateChanged?.Invoke(this, new MediaStateChangedEventArgs(MediaStatus.Ended));
        }

        #region IRenderable

        /// <summary>
        /// 指定宽高比。为0表示默认比率。
        /// </summary>
        public void SetAspectRatio(double ratio)
        {
            // The container comes from GetUiElement, which must have been called before this.
            var container = GetVideoContainer();
            // Ratios within 0.001 of zero count as "default" and use the video's pixel size, so a
            // 1920×1080 video gives 1.777….
            if (Math.Abs(ratio) < 0.001)
            {
                var size = VideoSize;
                container.SetAspectRatio((double)size.Width / size.Height);
            }
            else
            {
                container.SetAspectRatio(ratio);
            }

            // Raises a size-changed event with the current RenderSize so the container lays out
            // again at the new ratio.
            container.RaiseSizeChangedEvent(new SizeChangedInfo(container, container.RenderSize, false, false));
        }

        #endregion IRenderable

        #region ISubtitleInfo

        /// <summary>
        /// 获取字幕列表。
        /// </summary>
        /// <returns></returns>
        public List<TrackInfo> GetSubtitleList()
        {
            // A null player gives a null result, which becomes an empty list below.
            var list = vlcPlayer?.VlcMediaPlayer.SubtitleDescription.Select(ad =>
            {
                string name = ad.Name;
                // Any name starting with "Track", in any letter case, is replaced by the bare word
                // "Track".
                if (name.StartsWith("Track", StringComparison.OrdinalIgnoreCase))
                {
                    name = "Track";
                }

                name = Regex.Replace(name, "", "", RegexOptions.IgnoreCase);
                return new TrackInfo
                {
                    Id = ad.Id,
                    Name = name,
                    IsDefault = name.Contains("")
                };
            }).ToList();

            return list ?? new List<TrackInfo>(0);
        }

        /// <summary>
        /// 当前字幕的Id。
        /// </summary>
        public int SubtitleId
        {
            // Reads 0 and ignores writes when there is no player.
            get => vlcPlayer?.Subtitle ?? 0;
            set
            {
                if (vlcPlayer == null) return;
                vlcPlayer.Subtitle = value;
            }
        }

        #endregion ISubtitleInfo

        #region ISeekable

        /// <summary>
        /// 当前进度(0.0-1.0)。
        /// </summary>
        public float Position
        {
            get => vlcPlayer?.Position ?? 0;
            set
            {
                if (vlcPlayer == null) return;
                // Out-of-range values are clamped, not rejected, so -0.2 seeks to 0 and 1.5 seeks
                // to 1.
                if (value < 0f) value = 0;
                if (value > 1f) value = 1;
                vlcPlayer.Position = value;
            }
        }

        /// <summary>
        /// 音量(0-100)。
        /// </summary>
        public int Volume
        {
            get
            {
                int volume = vlcPlayer?.Volume ?? 0;
                // The player's range is 1.4 times the public 0–100 range. A player volume of 70
                // reads as 50, and 140 reads as 100.
                return Convert.ToInt32(volume / 1.4);
            }
            set
            {
                if (vlcPlayer == null) return;
                // Clamped to 0–100 and then scaled, so 50 sets the player to 70 and 100 sets it to
                // 140.
                if (value < 0) value = 0;
                if (value > 100) value = 100;
                vlcPlayer.Volume = Convert.ToInt32(value * 1.4);
            }
        }

        /// <summary>
        /// 视频时长。
        /// </summary>
        public long VideoDuration => (long)(vlcPlayer?.Length.TotalMilliseconds ?? 0);

        /// <summary>
        /// 视频宽高。
        /// </summary>
        public Size VideoSize
        {
            get
            {
                // Reads 0×0 with no player, which SetAspectRatio would then use as its default
                // ratio source.
                int width = (int)(vlcPlayer?.VlcMediaPlayer.PixelSize.Width ?? 0);
                int height = (int)(vlcPlayer?.VlcMediaPlayer.PixelSize.Height ?? 0);
                return new Size(width, height);
            }
        }

        /// <summary>
        /// 播放器状态。
        /// </summary>
        public MediaStatus Status
        {
            get
            {
                // A disposed or never-initialized kernel reports NothingSpecial rather than
                // Stopped.
                if (vlcPlayer == null) return MediaStatus.NothingSpecial;
                return ToMediaStatus(vlcPlayer.State);
            }
        }

        /// <summary>
        /// 把VLC播放器的状态转换为本应用使用的格式。
        /// </summary>
        private MediaStatus ToMediaStatus(MediaState state)
        {
            // Maps each library state to the value of the same name. Any other value falls back to
            // NothingSpecial.
            switch (state)
            {
                case MediaState.NothingSpecial:
                    return MediaStatus.NothingSpecial;
                case MediaState.Opening:
                    return MediaStatus.Opening;
                case MediaState.Buffering:
                    return MediaStatus.Buffering;
                case MediaState.Playing:
                    return MediaStatus.Playing;
                case MediaState.Paused:
                    return MediaStatus.Paused;
                case MediaState.Stopped:
                    return MediaStatus.Stopped;
                case MediaState.Ended:
                    return MediaStatus.Ended;
                case MediaState.Error:
                    return MediaStatus.Error;
                default:
                    return MediaStatus.NothingSpecial;
            }
        }

        /// <summary>
        /// 是否可以跳转。
        /// </summary>
        public bool Seekable => vlcPlayer?.IsSeekable ?? false;

        #endregion ISeekable

        #region IPausable

        /// <summary>
        /// 是否可以暂停。
        /// </summary>
        public bool Pausable
        {
            get
            {
                // Pausing needs both the player's CanPause and a known length. A stream whose
                // length is still 0 reports false even if the player could pause.
                bool canPause = vlcPlayer?.VlcMediaPlayer.CanPause ?? false;
                if (canPause)
                {
                    return VideoDuration > 0;
                }

                return false;
            }
        }

        #endregion IPausable

        #region ISubtitleTrim

        /// <summary>
        /// 字幕延迟。
        /// </summary>
        public double SubtitleDelay
        {
            get
            {
                if (vlcPlayer == null) return 0;
                // The player stores the delay in microseconds, while this property uses seconds. A
                // stored 1,500,000 reads as 1.5.
                return vlcPlayer.VlcMediaPlayer.SubtitleDelay / 1e6;
            }
            set
            {
                if (vlcPlayer == null) return;
                // Seconds are turned back into microseconds with rounding, so 0.25 stores 250,000.
                vlcPlayer.VlcMediaPlayer.SubtitleDelay = Convert.ToInt64(value * 1e6);
            }
        }

        #endregion ISubtitleTrim

        #region IAutoSwitchAudio

        /// <summary>
        /// 音频延迟。
        /// </summary>
        public double AudioDelay
        {
            get
            {
                if (vlcPlayer == null) return 0;
                // Same microsecond-to-second conversion as SubtitleDelay.
                return vlcPlayer.VlcMediaPlayer.AudioDelay / 1e6;
            }
            set
            {
                if (vlcPlayer == null) return;
                vlcPlayer.VlcMediaPlayer.AudioDelay = Convert.ToInt64(value * 1e6);
            }
        }

        #endregion IAutoSwitchAudio

        #region IFastPlayback

        /// <summary>
        /// 播放速率。
        /// </summary>
        public float PlaybackRate
        {
            get => vlcPlayer?.Rate ?? 1;
            set
            {
                if (vlcPlayer == null) return;

                // Clamped to the range 0.3–4.0, so 8 becomes 4 and 0.1 becomes 0.3. With no player
                // the getter reports 1.
                if (value > 4.0f) value = 4.0f;
                if (value < 0.3) value = 0.3f;

                vlcPlayer.Rate = value;
            }
        }

        #endregion IFastPlayback

        #region IAutoSwitchVideo

        /// <summary>
        /// 切换视频轨。
        /// </summary>
        public int VideoTrackIndex
        {
            // Reads 0 and ignores writes when there is no player. Values are passed through
            // unchecked.
            get =>
                vlcPlayer?.VideoTrack ?? 0;
            set
            {
                if (vlcPlayer == null) return;
                vlcPlayer.VideoTrack = value;
            }
        }

        #endregion IAutoSwitchVideo

        #region AutoSwitchAudio

        /// <summary>
        /// 切换音频轨。
        /// </summary>
        public int AudioTrackIndex
        {
            // Same pass-through as VideoTrackIndex; the ids come from GetAudioTrackList.
            get =>
                vlcPlayer?.AudioTrack ?? 0;
            set
            {
                if (vlcPlayer == null) return;
                vlcPlayer.AudioTrack = value;
            }
        }

        #endregion AutoSwitchAudio

        #region AutoLoadSubtitle

        //自动加载字幕。控制ISubtitleInfo中的接口是否可用。
        public bool SupportLoadSubtitle { get; set; } = true;

        #endregion AutoLoadSubtitle

        #region ISwitchAudio

        /// <summary>
        /// 声道。
        /// </summary>
        public BalanceMode Balance
        {
            get
            {
                if (vlcPlayer == null) return BalanceMode.Full;
                // Only Left and Right are reported as such. Every other channel setting, including
                // Stereo, reads as Full.
                if (vlcPlayer.AudioOutputChannel == AudioOutputChannel.Left)
                {
                    return BalanceMode.Left;
                }

                if (vlcPlayer.AudioOutputChannel == AudioOutputChannel.Right)
                {
                    return BalanceMode.Right;
                }

                return BalanceMode.Full;
            }
            set
            {
                if (vlcPlayer == null) return;
                switch (value)
                {
                    case BalanceMode.Left:
                        vlcPlayer.AudioOutputChannel = AudioOutputChannel.Left;
                        break;

                    case BalanceMode.Right:
                        vlcPlayer.AudioOutputChannel = AudioOutputChannel.Right;
                        break;

                    // Every value other than Left and Right sets stereo output.
                    default:
                        vlcPlayer.AudioOutputChannel = AudioOutputChannel.Stereo;
                        break;
                }
            }
        }

        /// <summary>
        /// 获取音频轨列表。
        /// </summary>
        /// <returns></returns>
        public List<TrackInfo> GetAudioTrackList()
        {
            // Uses the same "Track" renaming as the subtitle list, but with no further name
            // cleanup and no IsDefault flag.
            return vlcPlayer?.AudioTrackDescription.Select(ad => new TrackInfo
            {
                Id = ad.Id,
                Name = ad.Name.StartsWith("Track", StringComparison.OrdinalIgnoreCase) ? "Track" : ad.Name,
            }).ToList() ?? new List<TrackInfo>(0);
        }

        /// <summary>
        /// NextFrame。
        /// </summary>
        public void NextFrame()
        {
            vlcPlayer?.NextFrame();
        }

        /// <summary>
        /// 获取音频设备列表。
        /// </summary>
        /// <returns></returns>
        public List<AudioDevice> GetAudioDevices()
        {
            var list = new List<AudioDevice>();
            if (vlcPlayer == null) return list;
            // Each device's GUID becomes its Id, which SetAudioOutput later matches against. One
            // specific device name is replaced with a fixed label.
            return vlcPlayer.AudioDevices.Select(ad => new AudioDevice
            {
                Id = ad.GUID,
                Name = ad.Name.Contains(@"리얼텍") ? @"Realtek" : ad.Name,
            }).ToList();
        }

        /// <summary>
        /// 获取音频输出模块及其设备。设备属于当前的输出模块。
        /// </summary>
        public List<AudioModule> GetAudioModules()
        {
            // Always returns exactly one module, named "VLC", that holds the current device list.
            return new List<AudioModule>
            {
                new AudioModule { Name = "VLC", AudioDevices = GetAudioDevices() }
            };
        }

        /// <summary>
        /// 设置音频输出目的。
        /// </summary>
        /// <param name="value"></param>
        public void SetAudioOutput(AudioDevice value)
        {
            if (vlcPlayer == null) return;
            // Finds the device by comparing GUID with the Id that GetAudioDevices produced.
            var ad = vlcPlayer.AudioDevices.FirstOrDefault(d => d.GUID == value.Id);
            vlcPlayer.SetAudioDevice(null, ad);
        }

        #endregion ISwitchAudio

        #region ITakeScreenshot

        /// <summary>
        /// 视频截图。
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool TakeScreenShot(string fileName)
        {
            if (vlcPlayer == null) return false;
            if (!HasVlcMedia) return false;

            // VideoSource is a WPF object, so it is read and encoded on the player's dispatcher
            // thread.
            vlcPlayer.Dispatcher.Invoke(() =>
            {
                BitmapEncoder encoder;
                // The extension is lowercased before comparing, so ".BMP" also selects the BMP
                // encoder. Any extension not matched falls through to JPEG.
                string ext = Path.GetExtension(fileName)?.ToLower();
                if (ext == "")
                {
                    encoder = new PngBitmapEncoder();
                }
                else if (ext == ".bmp")
                {
                    encoder = new BmpBitmapEncoder();
                }
                else
                {
                    encoder = new JpegBitmapEncoder();
                }

                // The current frame is cast straight to BitmapSource and encoded as a single
                // frame.
                encoder.Frames.Add(BitmapFrame.Create((BitmapSource)vlcPlayer.VideoSource));
                // FileMode.Create overwrites an existing file. Encoder or file errors propagate to
                // the caller.
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
                {
                    encoder.Save(fileStream);
                }
            });

            // Returns true once the dispatcher call has finished.
            return true;
        }

        #endregion ITakeScreenshot
    }
}
