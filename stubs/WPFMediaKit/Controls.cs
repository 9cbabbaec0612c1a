// Stands in for WPFMediaKit.DirectShow.Controls (the WPF elements over the DirectShow players).
// A plain stand-in: the elements keep their settings and play state, open a source when it is
// set, and render nothing; their media has no length and no natural size.
using System;
using System.Windows;
using WPFMediaKit.DirectShow.MediaPlayers;

namespace WPFMediaKit.DirectShow.Controls
{
    public abstract class MediaSeekingElement : FrameworkElement
    {
        private bool initializing;
        private bool hasSource;

        /// <summary>
        /// Plain CLR properties here, unlike WPFMediaKit's dependency properties, so XAML bindings
        /// and styles cannot target them.
        /// </summary>
        public MediaState LoadedBehavior { get; set; }
        public MediaState UnloadedBehavior { get; set; }
        public double Volume { get; set; } = 1.0;
        public double Balance { get; set; }
        public double SpeedRatio { get; set; } = 1.0;
        public long MediaDuration => 0;
        public long MediaPosition { get; set; }
        public int NaturalVideoWidth => 0;
        public int NaturalVideoHeight => 0;
        public MediaState State { get; private set; } = MediaState.Close;

        public event EventHandler MediaOpened;
        /// <summary>
        /// MediaEnded and MediaFailed are never raised in this stub; WPFMediaKit raises them when
        /// playback ends or the media fails to open.
        /// </summary>
        public event EventHandler MediaEnded;
        public event EventHandler<MediaFailedEventArgs> MediaFailed;

        public override void BeginInit()
        {
            base.BeginInit();
            initializing = true;
        }

        public override void EndInit()
        {
            base.EndInit();
            initializing = false;
            if (hasSource)
                MediaOpened?.Invoke(this, EventArgs.Empty);
        }

        protected void OnSourceSet(bool set)
        {
            hasSource = set;
            if (set && !initializing)
                MediaOpened?.Invoke(this, EventArgs.Empty);
        }

        public void Play() => State = MediaState.Play;
        public void Pause() => State = MediaState.Pause;
        public void Stop() => State = MediaState.Stop;
        public void Close() => State = MediaState.Close;
    }

    public class MediaUriElement : MediaSeekingElement
    {
        private Uri source;

        public VideoRendererType VideoRenderer { get; set; }
        public MediaUriPlayer MediaUriPlayer { get; } = new MediaUriPlayer();
        public MediaUriPlayer Player => MediaUriPlayer;
        public int SubtitleStreamIndex { get; private set; } = -1;

        public Uri Source
        {
            get => source;
            set
            {
                source = value;
                OnSourceSet(value != null);
            }
        }

        public void SetExternalSubtitleFile(string path)
        {
        }

        public void SetSubtitleStreamIndex(int index) => SubtitleStreamIndex = index;

        public void SnapShot(string path)
        {
        }
    }

    public class Vmr9Element : MediaSeekingElement
    {
        private string source;

        public Vmr9Player VmrPlayer { get; } = new Vmr9Player();

        public string Source
        {
            get => source;
            set
            {
                source = value;
                OnSourceSet(!string.IsNullOrEmpty(value));
            }
        }

        public void ToImage(string path)
        {
        }
    }
}
