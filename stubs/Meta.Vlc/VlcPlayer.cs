// Stands in for Meta.Vlc.Wpf (the WPF player over libVLC): VlcPlayer, its image element and its
// enums. A plain stand-in: the player keeps its state (load, play, pause, stop, volume, rate,
// tracks, position) and raises its events; nothing is decoded, so no frame, length or track
// appears.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Meta.Vlc.Interop.Media;
using Meta.Vlc.Interop.MediaPlayer;

namespace Meta.Vlc.Wpf
{
    public enum PlayerCreateMode
    {
        Default,
        NewVlcInstance
    }

    public enum EndBehavior
    {
        Nothing,
        Stop,
        Repeat
    }

    public class VideoSourceChangedEventArgs : EventArgs
    {
        public ImageSource NewVideoSource { get; set; }
    }

    public class ThreadSeparatedImage : FrameworkElement
    {
        public Stretch Stretch { get; set; }
        public ImageSource Source { get; set; }
    }

    public class VlcPlayer : DispatcherObject, IDisposable
    {
        private MediaState state;
        private float position;

        public VlcPlayer(bool useWindowsFormsHost)
        {
        }

        public PlayerCreateMode CreateMode { get; set; }
        public EndBehavior EndBehavior { get; set; }
        public VlcMediaPlayer VlcMediaPlayer { get; private set; }
        public ImageSource VideoSource { get; private set; }

        public event EventHandler<VideoSourceChangedEventArgs> VideoSourceChanged;
        public event EventHandler TimeChanged;
        public event EventHandler PositionChanged;
        public event EventHandler LengthChanged;
        public event EventHandler StateChanged;

        /// <summary>
        /// This stub ignores libVlcPath and options, whereas the real player loads libVLC from that
        /// folder with those options.
        /// </summary>
        public void Initialize(string libVlcPath, string[] options)
        {
            VlcMediaPlayer = new VlcMediaPlayer();
        }

        public void LoadMedia(string path) => Load();

        public void LoadMedia(Uri uri) => Load();

        private void Load()
        {
            VlcMediaPlayer.CanPause = true;
            State = MediaState.NothingSpecial;
        }

        public void AddOption(string[] options)
        {
        }

        public void Play() => State = MediaState.Playing;

        public void Pause()
        {
            if (State == MediaState.Playing)
                State = MediaState.Paused;
        }

        public void Stop() => State = MediaState.Stopped;

        public void NextFrame()
        {
        }

        public MediaState State
        {
            get => state;
            private set
            {
                if (state == value)
                    return;
                state = value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public float Position
        {
            get => position;
            set
            {
                position = value;
                PositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public TimeSpan Length => TimeSpan.Zero;
        public TimeSpan Time => TimeSpan.Zero;
        public bool IsSeekable => VlcMediaPlayer != null;
        public int Subtitle { get; set; } = -1;
        public int Volume { get; set; } = 100;
        public float Rate { get; set; } = 1.0f;
        public int VideoTrack { get; set; } = -1;
        public int AudioTrack { get; set; } = -1;
        public AudioOutputChannel AudioOutputChannel { get; set; } = AudioOutputChannel.Stereo;
        public IEnumerable<TrackDescription> AudioTrackDescription => new TrackDescription[0];
        public IEnumerable<AudioDevice> AudioDevices => new AudioDevice[0];

        public void SetAudioDevice(AudioOutput audioOutput, AudioDevice audioDevice)
        {
        }

        public void Dispose()
        {
            Stop();
            VlcMediaPlayer = null;
        }
    }
}
