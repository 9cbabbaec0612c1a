/*
 * Starts the media player once asynchronous initialization finishes, and forwards full-screen
 * toggle requests as queued events for other listeners to handle.
 */
using System;
using PeldeRen.Client.Player;
using Torlatro.EventService;
using Torlatro.Injection.ModernUI;

namespace PlayerViewModels
{
    internal partial class VideoPlayerViewModel : InjectedNotifyPropertyChanged, IDisposable, IVideoPlayerViewModel
    {
        /// <summary>
        /// Fire-and-forget: callers go on before initialization and playback finish.
        /// </summary>
        async void BeginInitialize()
        {
            await InitializeAsync();
            // The VLC kernels and the big-screen clocks play only on Play(); the others already play.
            if (mediaPlayer.Status != Zensatec.Player.MediaStatus.Playing)
                mediaPlayer.Play();
        }
        async void ChangeFullScreen(bool ctrlKeyPressed = false)
        {
            // Item1 carries the current IsInFullScreen value and Item2 whether Ctrl was held.
            await EventHub.Enqueue<Tuple<bool, bool>>("VideoPlayerViewModel_OnTriggerFullScreenSet",
                new Tuple<bool, bool>(IsInFullScreen, ctrlKeyPressed), null);
        }
    }
}
