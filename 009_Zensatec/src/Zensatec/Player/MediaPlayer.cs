/*
 * Declares the contracts a media player exposes: saving a screenshot to a path, listing audio
 * devices and modules and choosing an output device, raising events for elapsed time, position,
 * duration, state changes and end of media, and giving out a native player handle.
 */
using System;
using System.Collections.Generic;

namespace Zensatec.Player {
    public interface ITakeScreenshot{
        bool TakeScreenShot(string path);
    }

    public enum BalanceMode{
        Full,
        Left,
        Right,
    }

    public interface ISwitchAudio{
        List<AudioDevice> GetAudioDevices();
        List<AudioModule> GetAudioModules();
        void SetAudioOutput(AudioDevice device);
    }

    public interface IEventBroker{
        event EventHandler MediaEnded;
        event EventHandler<MediaPlayerTimeChangedEventArgs> TimeChanged;
        event EventHandler<MediaPlayerPositionChangedEventArgs> PlayerPositionChanged;
        event EventHandler<MediaDurationChangedEventArgs> DurationChanged;
        event EventHandler<MediaStateChangedEventArgs> StateChanged;
    }

    public interface INativePlayerKernel{
        IntPtr PlayerHandle { get; }
    }
}
