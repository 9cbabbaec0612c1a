/*
 * Implements IPlayerKernel by launching a separate program and giving it the media as its single
 * argument. The Load methods only remember a path or URL. Play starts the process, and the
 * process's Exited event moves Status to Ended and raises MediaEnded. Stop kills a running process
 * and moves Status to Stopped. Initialize and EnsurePlayerStatus only check that the configured
 * executable exists; Play does not check this itself, and Process.Start throws when the file is
 * missing. The remaining members keep plain values or return fixed ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Size = System.Drawing.Size;

namespace Zensatec.Player
{
    /// <summary>
    /// Hands the media to the program at InitializeParameter.ExternalPlayerExePath. The video plays
    /// in that program's window, so position, volume and tracks are not reachable from here; the
    /// media ends when the program exits.
    /// </summary>
    public class ExternalPlayerKernel : IPlayerKernel
    {
        /// <summary>
        /// Holds the path or absolute URL set by the Load methods. It is null until one of them is
        /// called, and Play does nothing while it is null.
        /// </summary>
        private string media;
        /// <summary>
        /// Holds the process started by the last Play. It is kept after the program exits so that
        /// the next Play can use HasExited to decide whether to start another.
        /// </summary>
        private Process process;

        public event EventHandler MediaEnded;
        public event EventHandler<MediaPlayerTimeChangedEventArgs> TimeChanged;
        public event EventHandler<MediaPlayerPositionChangedEventArgs> PlayerPositionChanged;
        public event EventHandler<MediaDurationChangedEventArgs> DurationChanged;
        public event EventHandler<MediaStateChangedEventArgs> StateChanged;

        public PlayerInitParameter InitializeParameter { get; } = new PlayerInitParameter();

        public void LoadMediaFile(string filePath) => media = filePath;

        /// <summary>
        /// AbsoluteUri gives the full escaped form of the URL, which Play passes on exactly like a
        /// file path.
        /// </summary>
        public void LoadNetworkStream(Uri url) => media = url.AbsoluteUri;

        public void LoadSubtitle(string subtitleFilePath)
        {
        }

        /// <summary>
        /// Returns true only when the executable file exists; nothing is started or loaded here.
        /// </summary>
        public bool Initialize() => File.Exists(InitializeParameter.ExternalPlayerExePath);

        public Task<(bool result, string reason)> EnsurePlayerStatus()
        {
            // Completes at once. The reason is empty on success and names the missing path
            // otherwise.
            return Task.FromResult(Initialize()
                ? (true, string.Empty)
                : (false, "External player not found: " + InitializeParameter.ExternalPlayerExePath));
        }

        public FrameworkElement GetUiElement()
        {
            // The video is drawn by the external program; the host gets an empty element to place.
            return new Canvas { Width = 0, Height = 0 };
        }

        public void Play()
        {
            // Returns early without loaded media, or while the program from an earlier Play is
            // still running, so repeated calls never open a second player window.
            if (media == null || (process != null && !process.HasExited))
                return;

            // The media is wrapped in double quotes so that a path containing spaces reaches the
            // program as one argument. EnableRaisingEvents must be true, or Process never raises
            // Exited and MediaEnded would never fire.
            process = new Process
            {
                StartInfo = new ProcessStartInfo(InitializeParameter.ExternalPlayerExePath, "\"" + media + "\""),
                EnableRaisingEvents = true
            };
            // With no synchronizing object, Exited is raised on a thread-pool thread, so
            // StateChanged and MediaEnded can reach handlers off the UI thread. A program ended by
            // Stop raises Exited too, so MediaEnded also follows a Stop.
            process.Exited += (sender, e) =>
            {
                SetStatus(MediaStatus.Ended);
                MediaEnded?.Invoke(this, EventArgs.Empty);
            };
            process.Start();
            // Status becomes Playing only after Start returns, so a launch that throws leaves
            // Status as it was.
            SetStatus(MediaStatus.Playing);
        }

        public void Pause()
        {
        }

        public void Stop()
        {
            // Kill ends the program abruptly. With no process, or one that already exited, Stop
            // only sets the status.
            if (process != null && !process.HasExited)
                process.Kill();
            SetStatus(MediaStatus.Stopped);
        }

        private void SetStatus(MediaStatus status)
        {
            // Status is written before StateChanged is raised, so handlers that read Status see
            // the new value.
            Status = status;
            StateChanged?.Invoke(this, new MediaStateChangedEventArgs(status));
        }

        public void Dispose()
        {
            // Disposing releases the Process object without killing the program, which keeps
            // running on its own. Clearing the field lets a later Play start afresh.
            process?.Dispose();
            process = null;
        }

        public void SetAspectRatio(double ratio)
        {
        }

        public List<TrackInfo> GetSubtitleList() => new List<TrackInfo>();

        /// <summary>
        /// These setters only store the value; the external program never receives SubtitleId,
        /// Position, Volume, the delays or the track indexes.
        /// </summary>
        public int SubtitleId { get; set; }

        public float Position { get; set; }

        public int Volume { get; set; }

        public long VideoDuration => 0;

        public Size VideoSize => Size.Empty;

        public MediaStatus Status { get; private set; }

        public bool Seekable => false;

        public bool Pausable => false;

        public double SubtitleDelay { get; set; }

        public double AudioDelay { get; set; }

        public float PlaybackRate
        {
            // Always reads 1 and ignores writes, in line with Seekable and Pausable being false.
            get => 1;
            set { }
        }

        public int VideoTrackIndex { get; set; }

        public int AudioTrackIndex { get; set; }

        public bool SupportLoadSubtitle => false;

        public List<TrackInfo> GetAudioTrackList() => new List<TrackInfo>();

        public BalanceMode Balance
        {
            get => BalanceMode.Full;
            set { }
        }

        public void NextFrame()
        {
        }
    }
}
