// Stands in for nVLC's Declarations namespaces (the libVLC binding): the types the player calls.
// A plain stand-in: it keeps the player's state and renders nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using Declarations.Events;
using Declarations.Media;
using Declarations.Players;

namespace Declarations
{
    public enum MediaState
    {
        NothingSpecial,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped,
        Ended,
        Error
    }

    public enum AudioChannelType
    {
        Stereo = 1,
        Left = 3,
        Right = 4
    }

    public enum ChromaType
    {
        RV32
    }

    public class BitmapFormat
    {
        /// <summary>
        /// The chroma argument is dropped and no chroma, pitch or image size is kept. nVLC's
        /// BitmapFormat, by contrast, records the chroma and works out those sizes from it.
        /// </summary>
        public BitmapFormat(int width, int height, ChromaType chroma)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class TrackDescription
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public interface IMediaPlayerFactory : IDisposable
    {
        T CreatePlayer<T>() where T : IPlayer;
        T CreateMedia<T>(string input) where T : IMedia;
    }

    public interface IMemoryRenderer
    {
        void SetFormat(BitmapFormat format);
        Bitmap CurrentFrame { get; }
    }
}

namespace Declarations.Events
{
    public class MediaDurationChange : EventArgs
    {
        public long NewDuration { get; set; }
    }

    public class MediaStateChange : EventArgs
    {
        public MediaState NewState { get; set; }
    }

    public class MediaPlayerTimeChanged : EventArgs
    {
        public long NewTime { get; set; }
    }

    public class MediaPlayerPositionChanged : EventArgs
    {
        public float NewPosition { get; set; }
    }

    public interface IMediaEvents
    {
        event EventHandler<MediaDurationChange> DurationChanged;
        event EventHandler<MediaStateChange> StateChanged;
    }

    public interface IMediaPlayerEvents
    {
        event EventHandler MediaEnded;
        event EventHandler<MediaPlayerTimeChanged> TimeChanged;
        event EventHandler<MediaPlayerPositionChanged> PlayerPositionChanged;
    }
}

namespace Declarations.Media
{
    public interface IMedia : IDisposable
    {
        MediaState State { get; }
        void Parse(bool async);
        IMediaEvents Events { get; }
    }

    public interface IMediaFromFile : IMedia
    {
    }
}

namespace Declarations.Players
{
    public interface IPlayer : IDisposable
    {
        void Open(IMedia media);
        void Play();
        void Pause();
        void Stop();
        bool IsPlaying { get; }
        float Position { get; set; }
        long Length { get; }
        bool IsSeekable { get; }
        bool CanPause { get; }
        float PlaybackRate { get; set; }
        void NextFrame();
        IMediaPlayerEvents Events { get; }
    }

    public interface IAudioPlayer : IPlayer
    {
        int Volume { get; set; }
        bool Mute { get; set; }
        long Delay { get; set; }
        AudioChannelType Channel { get; set; }
    }

    public interface IVideoPlayer : IAudioPlayer
    {
        void AddSlave(string path);
        Size GetVideoSize(uint stream);
        int VideoTrackCount { get; }
        void TakeSnapShot(uint stream, string path);
        IMemoryRenderer CustomRenderer { get; }
    }

    public interface IDiskPlayer : IVideoPlayer
    {
        IEnumerable<TrackDescription> AudioTrackDescription { get; }
        IEnumerable<TrackDescription> SubtitlesTrackDescription { get; }
        int SubtitlesTrack { get; set; }
        int VideoTrack { get; set; }
        int AudioTrack { get; set; }
        long GetSubtitlesDelay();
        void SetSubtitlesDelay(long delay);
    }
}
