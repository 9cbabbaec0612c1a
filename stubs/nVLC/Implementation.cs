// Stands in for nVLC's Implementation namespace (the libVLC binding): a factory whose players keep
// their state (open, play, pause, stop, volume, rate, tracks) and decode and render nothing, so a
// media has no length, no video size and no tracks.
using System;
using System.Collections.Generic;
using System.Drawing;
using Declarations;
using Declarations.Events;
using Declarations.Media;
using Declarations.Players;

namespace Implementation
{
    public class MediaPlayerFactory : IMediaPlayerFactory
    {
        /// <summary>
        /// All three arguments are ignored and no libVLC instance is created. nVLC's factory starts
        /// libVLC with these arguments.
        /// </summary>
        public MediaPlayerFactory(string[] args, bool findLibvlc, bool useCustomStringMarshaller)
        {
        }

        /// <summary>
        /// Always gives a DiskPlayer, whatever T names. nVLC builds the player type that is asked
        /// for.
        /// </summary>
        public T CreatePlayer<T>() where T : IPlayer => (T)(IPlayer)new DiskPlayer();

        public T CreateMedia<T>(string input) where T : IMedia => (T)(IMedia)new BasicMedia(input);

        public void Dispose()
        {
        }
    }

    internal class BasicMedia : IMediaFromFile, IMediaEvents
    {
        private MediaState state;

        public BasicMedia(string input)
        {
            Input = input;
        }

        public string Input { get; }

        public MediaState State
        {
            get => state;
            set
            {
                if (state == value)
                    return;
                state = value;
                StateChanged?.Invoke(this, new MediaStateChange { NewState = value });
            }
        }

        /// <summary>
        /// Reads nothing, so DurationChanged is never raised here. nVLC's Parse reads the media's
        /// metadata, including its duration.
        /// </summary>
        public void Parse(bool async)
        {
        }

        public IMediaEvents Events => this;

        public event EventHandler<MediaDurationChange> DurationChanged;
        public event EventHandler<MediaStateChange> StateChanged;

        public void Dispose()
        {
        }
    }

    internal class MemoryRenderer : IMemoryRenderer
    {
        private BitmapFormat format = new BitmapFormat(1, 1, ChromaType.RV32);

        public void SetFormat(BitmapFormat format) => this.format = format;

        public Bitmap CurrentFrame => new Bitmap(Math.Max(format.Width, 1), Math.Max(format.Height, 1));
    }

    internal class DiskPlayer : IDiskPlayer, IMediaPlayerEvents
    {
        private BasicMedia media;
        private float position;
        private long subtitlesDelay;

        public void Open(IMedia media) => this.media = (BasicMedia)media;

        public void Play()
        {
            if (media != null)
                media.State = MediaState.Playing;
        }

        public void Pause()
        {
            if (media != null && media.State == MediaState.Playing)
                media.State = MediaState.Paused;
        }

        public void Stop()
        {
            if (media != null)
                media.State = MediaState.Stopped;
        }

        public bool IsPlaying => media?.State == MediaState.Playing;

        public float Position
        {
            get => position;
            set
            {
                position = value;
                PlayerPositionChanged?.Invoke(this, new MediaPlayerPositionChanged { NewPosition = value });
            }
        }

        public long Length => 0;
        public bool IsSeekable => media != null;
        public bool CanPause => media != null;
        public float PlaybackRate { get; set; } = 1.0f;

        public void NextFrame()
        {
        }

        public IMediaPlayerEvents Events => this;

        public event EventHandler MediaEnded;
        public event EventHandler<MediaPlayerTimeChanged> TimeChanged;
        public event EventHandler<MediaPlayerPositionChanged> PlayerPositionChanged;

        public int Volume { get; set; } = 100;
        public bool Mute { get; set; }
        public long Delay { get; set; }
        public AudioChannelType Channel { get; set; } = AudioChannelType.Stereo;

        public void AddSlave(string path)
        {
        }

        public Size GetVideoSize(uint stream) => Size.Empty;
        public int VideoTrackCount => 0;

        public void TakeSnapShot(uint stream, string path)
        {
        }

        public IMemoryRenderer CustomRenderer { get; } = new MemoryRenderer();

        public IEnumerable<TrackDescription> AudioTrackDescription => new TrackDescription[0];
        public IEnumerable<TrackDescription> SubtitlesTrackDescription => new TrackDescription[0];
        public int SubtitlesTrack { get; set; } = -1;
        public int VideoTrack { get; set; } = -1;
        public int AudioTrack { get; set; } = -1;
        public long GetSubtitlesDelay() => subtitlesDelay;
        public void SetSubtitlesDelay(long delay) => subtitlesDelay = delay;

        public void Dispose()
        {
            Stop();
        }
    }
}
