// Stands in for WPFMediaKit.DirectShow.MediaPlayers (the DirectShow graph players, the media
// detector and the filter list). A plain stand-in: no graph is built, nothing is decoded, so no
// length, subtitle or filter is found.
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace WPFMediaKit.DirectShow.MediaPlayers
{
    public enum MediaState
    {
        Manual,
        Play,
        Stop,
        Close,
        Pause
    }

    public enum VideoRendererType
    {
        VideoMixingRenderer9,
        EnhancedVideoRenderer
    }

    public class MediaFailedEventArgs : EventArgs
    {
        public MediaFailedEventArgs(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }

        public string Message { get; }
        public Exception Exception { get; }
    }

    public class MediaUriPlayer : DispatcherObject
    {
        public List<string> PreferredFilters { get; } = new List<string>();

        public List<string> GetSubtitles() => new List<string>();

        public void StepForward(int frames)
        {
        }
    }

    public class Vmr9Player : DispatcherObject
    {
        public void FrameStep(int frames)
        {
        }
    }

    public class MediaDetector
    {
        public void LoadMedia(string path)
        {
        }

        public TimeSpan VideoStreamLength => TimeSpan.Zero;
        public TimeSpan AudioStreamLength => TimeSpan.Zero;
    }

    public class Filter
    {
        public string Name { get; set; }
    }

    public static class Filters
    {
        public static List<Filter> LegacyFilters { get; } = new List<Filter>();
    }
}
