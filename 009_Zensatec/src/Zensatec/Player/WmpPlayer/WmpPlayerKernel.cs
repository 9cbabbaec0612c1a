/*
 * Wraps a WPF MediaPlayer behind the player-kernel interface. LoadMediaFile only records a path;
 * the player is created, opened and given a drawing surface when GetUiElement is called, so that
 * call must come before Play or Position have any effect. The player's MediaOpened and MediaEnded
 * handlers update Status and Seekable and raise the state and duration events. A 300 ms
 * thread-pool timer reads the position on the dispatcher and raises time and fractional-position
 * events while playing. Stop and Dispose close the player and drop the surface, so playing again
 * needs a new GetUiElement call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Zensatec.Player;
using DmEngine.Interop;
using Torlatro.EventService;

namespace Zensatec.Player.WmpPlayer
{
  /// <summary>
  /// Windows Media Player内核
  /// </summary>
  public class WmpPlayerKernel : IPlayerKernel,IDisposable, IEventBroker
  {
    private MediaPlayer mediaPlayer;
    private string mediaFilePath;
    private double aspectRatio;
    private System.Threading.Timer tickTimer;
    private PlayerInitParameter playerInitParameter;
    /// <summary>
    /// Last known position as a fraction of the natural duration, written by the timer tick and by
    /// the Position setter.
    /// </summary>
    private float playerPosition;
    private WmpSurface wmp;
    /// <summary>
    /// Volume on a 0–100 scale, kept here so a value set before GetUiElement is applied to the
    /// player created there.
    /// </summary>
    private int volume;

    private object lockObject;

    public WmpPlayerKernel()
    {
      playerInitParameter = new PlayerInitParameter();
      lockObject = new object();
    }

    #region IPlayerKernel 成员

    /// <summary>
    /// Disposes the timer so no further ticks queue work, closes the player through
    /// DispatchHelper.Invoke, and resets status and seekability without raising StateChanged.
    /// </summary>
    public void Dispose()
    {
      if (tickTimer != null)
        tickTimer.Dispose();
      if (mediaPlayer != null)
        DispatchHelper.Invoke(new Action(() => mediaPlayer.Close()), DispatcherPriority.Normal);
      wmp = null;
      mediaPlayer = null;
      mediaFilePath = string.Empty;
      this.Status = MediaStatus.NothingSpecial;
      Seekable = false;
    }

    public event EventHandler MediaEnded;

    protected virtual void OnMediaEnded()
    {
      var handler = MediaEnded;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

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
      get { return playerInitParameter; }
    }

    /// <summary>
    /// Only stores the path; GetUiElement opens it with UriKind.Absolute, which throws
    /// UriFormatException for a relative path.
    /// </summary>
    public void LoadMediaFile(string filePath)
    {
      mediaFilePath = filePath;
    }

    public void LoadNetworkStream(Uri url)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Subtitles are not supported: a message box is shown instead of an exception being thrown.
    /// </summary>
    public void LoadSubtitle(string subtitleFilePath)
    {
      MessageBox.Show("不支持字幕。");
    }

    public void Initialize()
    {
      this.Status = MediaStatus.NothingSpecial;
      Seekable = false;
    }

    /// <summary>
    /// Creates the player with the stored volume, hooks its events, opens the stored path, starts
    /// the tick timer and returns a surface that draws this player.
    /// </summary>
    public FrameworkElement GetUiElement()
    {
      mediaPlayer = new MediaPlayer
      {
        Volume = volume / 100d
      };
      // Setting Status to Playing here is what lets timer ticks start raising time and position
      // events.
      mediaPlayer.MediaOpened += (media, arg) =>
      {
        Seekable = true;
        // Duration is reported in milliseconds only when the media exposes one; otherwise no
        // DurationChanged is raised.
        if (mediaPlayer.NaturalDuration.HasTimeSpan)
          OnDurationChanged(new MediaDurationChangedEventArgs(Convert.ToInt64(mediaPlayer.NaturalDuration.TimeSpan.TotalMilliseconds)));
        this.Status = MediaStatus.Playing;
        OnStateChanged(new MediaStateChangedEventArgs(Status));
      };
      // Clearing Seekable makes later Position writes no-ops; StateChanged(Ended) is raised before
      // MediaEnded.
      mediaPlayer.MediaEnded += (media, arg) =>
      {
        Seekable = false;
        Status = MediaStatus.Ended;
        OnStateChanged(new MediaStateChangedEventArgs(Status));
        OnMediaEnded();
      };
      mediaPlayer.Open(new Uri(mediaFilePath, UriKind.Absolute));
      // First tick fires at once, then every 300 ms on a thread-pool thread.
      tickTimer = new System.Threading.Timer(TickTimerTick, null, TimeSpan.Zero,
        TimeSpan.FromMilliseconds(300));
      wmp = new WmpSurface(mediaPlayer)
      {
        VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
      };
      return wmp;
    }

    /// <summary>
    /// The null and status checks run off the UI thread as a cheap filter; the player is read on
    /// the dispatcher, where mediaPlayer is checked again because Dispose may have cleared it
    /// before the queued work runs.
    /// </summary>
    private void TickTimerTick(object state)
    {
      if (mediaPlayer == null)
        return;
      if (Status != MediaStatus.Playing)
        return;
      DispatchHelper.BeginInvoke(new Action(() =>
      {
        if (mediaPlayer == null)
          return;
        OnTimeChanged(new MediaPlayerTimeChangedEventArgs(Convert.ToInt64(mediaPlayer.Position.TotalMilliseconds)));
        if (mediaPlayer.NaturalDuration.HasTimeSpan)
        {
          // Example: position 30 000 ms of a 120 000 ms duration gives 0.25.
          playerPosition = Convert.ToSingle(mediaPlayer.Position.TotalMilliseconds / mediaPlayer.NaturalDuration.TimeSpan.TotalMilliseconds);
          OnPlayerPositionChanged(new MediaPlayerPositionChangedEventArgs(playerPosition));
        }
      }), DispatcherPriority.Normal);
    }

    public void Play()
    {
      if (mediaPlayer == null)
        return;
      mediaPlayer.Play();
      this.Status = MediaStatus.Playing;
      OnStateChanged(new MediaStateChangedEventArgs(Status));
    }

    /// <summary>
    /// Unlike Play, this sets Paused and raises StateChanged even when no player exists.
    /// </summary>
    public void Pause()
    {
      if (mediaPlayer != null)
        mediaPlayer.Pause();
      this.Status = MediaStatus.Paused;
      OnStateChanged(new MediaStateChangedEventArgs(Status));
    }

    /// <summary>
    /// Stopped is raised first; Dispose then silently resets Status to NothingSpecial.
    /// </summary>
    public void Stop()
    {
      this.Status = MediaStatus.Stopped;
      OnStateChanged(new MediaStateChangedEventArgs(Status));
      Dispose();
    }

    /// <summary>
    /// The ratio is stored even without a surface, but is only pushed to a surface that exists at
    /// call time.
    /// </summary>
    public void SetAspectRatio(double ratio)
    {
      aspectRatio = ratio;
      if (wmp != null)
      {
        DispatchHelper.Invoke(new Action(() =>
        {
          wmp.SetAspectRatio(aspectRatio);
        }), DispatcherPriority.Normal);
      }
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

    public int SubtitleIndex
    {
      get { return 0; }
      set { }
    }

    public float Position
    {
      get { return playerPosition; }
      set
      {
        // Ignored until MediaOpened sets Seekable; the value is a fraction of the duration, so 0.5
        // of 90 000 ms seeks to 45 000 ms.
        if (!Seekable)
          return;
        if (mediaPlayer != null && mediaPlayer.NaturalDuration.HasTimeSpan)
        {
          playerPosition = value;
          mediaPlayer.Position = TimeSpan.FromMilliseconds(playerPosition * mediaPlayer.NaturalDuration.TimeSpan.TotalMilliseconds);
        }
      }
    }

    public int Volume
    {
      get
      {
        // Reads the player's 0–1 volume back onto the 0–100 scale, rounding, e.g. 0.35 becomes 35.
        if (mediaPlayer != null)
          volume = Convert.ToInt32(mediaPlayer.Volume * 100);
        return volume;
      }
      set
      {
        volume = value;
        if (mediaPlayer != null)
          mediaPlayer.Volume = volume / 100d;
      }
    }

    public long VideoDuration
    {
      get
      {
        if (mediaPlayer == null)
          return 0;
        // Milliseconds, or 0 when there is no player or the duration is not yet known.
        return mediaPlayer.NaturalDuration.HasTimeSpan ? Convert.ToInt64(mediaPlayer.NaturalDuration.TimeSpan.TotalMilliseconds) : 0;
      }
    }

    public System.Drawing.Size VideoSize
    {
      get
      {
        return new System.Drawing.Size(mediaPlayer.NaturalVideoWidth, mediaPlayer.NaturalVideoHeight);
      }
    }

    public MediaStatus Status
    {
      get;
      private set;
    }

    public bool Seekable
    {
      get;
      private set;
    }

    public bool Pausable
    {
      get { return mediaPlayer != null && mediaPlayer.CanPause; }
    }

    public double SubtitleDelay
    {
      get { return subtitleDelay; }
      set
      {
        subtitleDelay = value;
      }
    }

    public float PlaybackRate
    {
      get
      {
        return 1f;
      }
      set
      {

      }
    }
    private double subtitleDelay;

    #endregion
  }
}
