// Stands in for Meta.Vlc (the libVLC binding) and its Interop enums: the native media player
// that the WPF player wraps. A plain stand-in: it keeps the values it is given and decodes nothing.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Meta.Vlc
{
    public class LibVlcLoadLibraryException : Exception
    {
    }

    public class TrackDescription
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class AudioOutput
    {
    }

    public class AudioDevice
    {
        public string GUID { get; set; }
        public string Name { get; set; }
    }

    public class VlcMediaPlayer
    {
        public void SetSubtitleFile(string path)
        {
        }

        public IEnumerable<TrackDescription> SubtitleDescription => new TrackDescription[0];
        public Size PixelSize => new Size(0, 0);
        public bool CanPause { get; internal set; }
        public long SubtitleDelay { get; set; }
        public long AudioDelay { get; set; }

        public bool TakeSnapshot(string path, uint width, uint height) => false;
    }
}

namespace Meta.Vlc.Interop.Media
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
}

namespace Meta.Vlc.Interop.MediaPlayer
{
    public enum AudioOutputChannel
    {
        Error = -1,
        Stereo = 1,
        RStereo,
        Left,
        Right,
        Dolbys
    }
}
