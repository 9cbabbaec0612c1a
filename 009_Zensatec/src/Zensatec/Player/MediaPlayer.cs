using System;
using System.Collections.Generic;
using Microsoft.Win32;
using WPFMediaKit.DirectShow;
using WPFMediaKit.DirectShow.MediaPlayers;
using Zensatec.Player.Annotations;
using nVLC.Declarations;
using nVLC;
using nVLC.Chapter;
using nVLC.Enum;
using Torlatro.DmEngine.Loader;
using Torlatro.DmEngine.Model;
using System.Media;
using Torlatro.DmEngine.Enum;
using Torlatro.DmEngine.Common;
using System.Windows.Threading;
using nVLC.Utilities;
using Torlatro.VideoImageSource;
using System.Windows.Controls;
using Meta.Vlc.Wpf;
using Meta.Vlc.Interop.ClosedCaption;
using Meta.Vlc.Interop;
using nVLC.Declarations.Events;
using Torlatro.EventService;
using Zensatec.Configuration;
using FFMpegCore;

namespace Zensatec.Player {
    /// <summary>
    /// Lets any player backend save the current frame to a file; the bool reports whether the
    /// screenshot was written.
    /// </summary>
    public interface ITakeScreenshot{
        bool TakeScreenShot(string path);
    }

    /// <summary>
    /// Full plays both channels; Left and Right route output to a single side.
    /// </summary>
    public enum BalanceMode{
        Full,
        Left,
        Right,
    }

    public interface ISwitchAudio{
        List<AudioDevice> GetAudioDevices();
        void SetAudioOutput(AudioDevice device);
    }

    /// <summary>
    /// Playback notifications that the overlay and UI subscribe to, independent of which player
    /// backend raises them.
    /// </summary>
    public interface IEventBroker{
        event EventHandler MediaEnded;
        event EventHandler<MediaPlayerTimeChangedEventArgs> TimeChanged;
        event EventHandler<MediaPlayerPositionChangedEventArgs> PlayerPositionChanged;
        event EventHandler<MediaDurationChangedEventArgs> DurationChanged;
        event EventHandler<MediaStateChangedEventArgs> StateChanged;
    }

    /// <summary>
    /// Exposes the backend's native handle for calls the shared interfaces do not cover.
    /// </summary>
    public interface INativePlayerKernel{
        IntPtr PlayerHandle { get; }
    }
}
