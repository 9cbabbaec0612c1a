/*
 * Declares PlayerControlEvent, six playback actions, and IVideoPlayerViewModel, the surface a
 * player view binds to. That interface groups settable ICommand properties for playback, seeking,
 * comments, subtitles, audio and screen handling with state properties for time, volume, status
 * and display flags. It also exposes PropertyChanged and a Dispose method.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Player;

namespace PeldeRen.Client.Player {
    /// <summary>
    /// PauseOrStop sits beside separate Pause and Stop values.
    /// </summary>
    public enum PlayerControlEvent {
        Play,
        Pause,
        PauseOrStop,
        Stop,
        GoNext,
        GoPrevious
    }

    /// <summary>
    /// Declares PropertyChanged and Dispose itself; the interface extends neither
    /// INotifyPropertyChanged nor IDisposable.
    /// </summary>
    public interface IVideoPlayerViewModel {
        /// <summary>
        /// Every command has a setter, so implementers or callers may swap a command object as well
        /// as invoke it.
        /// </summary>
        ICommand InitCommand { get; set; }
        ICommand PlayCommand { get; set; }
        ICommand PauseCommand { get; set; }
        ICommand StopCommand { get; set; }
        ICommand FullScreenCommand { get; set; }
        ICommand RestoreCommand { get; set; }
        ICommand RewindCommand { get; set; }
        ICommand LargeRewindCommand { get; set; }
        ICommand ForwardCommand { get; set; }
        ICommand LargeForwardCommand { get; set; }
        ICommand PlayPreviousItemCommand { get; set; }
        ICommand PlayNextItemCommand { get; set; }
        ICommand SeekCommand { get; set; }
        ICommand SendCommentCommand { get; set; }
        ICommand ResizeCommand { get; set; }
        ICommand RestoreCurrentTimeCommand { get; set; }
        ICommand SeekProgressCommand { get; set; }
        ICommand ChangeAspectRatioCommand { get; set; }
        ICommand ShiftCommentsCommand { get; set; }
        ICommand ShiftSubtitleCommand { get; set; }
        ICommand SwitchSubtitleOnOffCommand { get; set; }
        ICommand ShiftAudioCommand { get; set; }
        ICommand SetPlaybackRateCommand { get; set; }
        ICommand NextFrameCommand { get; set; }
        ICommand ShareScreenCommand { get; set; }


        /// <summary>
        /// Progress is a double, while CurrentTime and TotalTime give the position and length as
        /// TimeSpan values.
        /// </summary>
        double Progress { get; set; }
        TimeSpan CurrentTime { get; set; }
        TimeSpan TotalTime { get; set; }
        string CurrentMatchName { get; set; }
        /// <summary>
        /// Volume is an int, with VolumeText as a separate string property.
        /// </summary>
        int Volume { get; set; }
        string VolumeText { get; set; }
        /// <summary>
        /// MediaStatus comes from Zensatec.Player.
        /// </summary>
        MediaStatus CurrentState { get; set; }
        bool IsSeekMode { get; set; }
        double PreviewBarHeight { get; set; }
        bool IsSending { get; set; }
        bool IsCommentOn { get; set; }
        bool IsInFullScreen { get; set; }
        string InputingComment { get; set; }
        bool IsAppletExpanding { get; set; }
        bool IsGraphicOptimizeEnabled { get; set; }
        /// <summary>
        /// Same delegate type as INotifyPropertyChanged.PropertyChanged, so bindings can observe
        /// implementers.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
        void Dispose();

    }
}
