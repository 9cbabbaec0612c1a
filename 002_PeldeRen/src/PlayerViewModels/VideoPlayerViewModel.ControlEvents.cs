/*
 * Turns player control input into actions on the media player. It handles seeking, control events,
 * the recent-play list and the media-loaded event. Each entry point does nothing while mediaPlayer
 * is null. Seeking converts seconds to a progress fraction for SyncProgress. Control events are
 * routed to the play, pause, stop and playlist methods. The recent-play list is kept only for file
 * loads, using the player's fractional position.
 */
using System;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Player;
using PeldeRen.Client.Player;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;

namespace PlayerViewModels
{
    internal partial class VideoPlayerViewModel : InjectedNotifyPropertyChanged, IDisposable, IVideoPlayerViewModel
    {
        private async Task SeekToTimeAsync(float time) {
            if (mediaPlayer != null)
            {
                var duration = mediaPlayer.VideoDuration;

                // Seconds become milliseconds, capped at the duration. For example, 30 s of a
                // 60000 ms video gives 30000 and a fraction of 0.5, while 90 s is capped to 1.0.
                var ms = Math.Min(time * 1000, duration);

                SyncProgress(ms / duration);
            }
        }

        private async Task HandleControlEventAsync(PlayerControlEvent control)
        {
            if (mediaPlayer != null)
            {
                try
                {
                    switch (control)
                    {
                        case PlayerControlEvent.Play:
                            // Plain Play and Pause pass null, while PauseOrStop passes the
                            // "PlayerControl" tag to the same method.
                            PlayOrReload(null);
                            break;
                        case PlayerControlEvent.Pause:
                            PauseOrClose(null);
                            break;
                        case PlayerControlEvent.Stop:
                            StopVideo();
                            break;
                        case PlayerControlEvent.GoPrevious:
                            UpdatePlaylistPrev();
                            break;
                        case PlayerControlEvent.GoNext:
                            UpdatePlaylist();
                            break;
                        case PlayerControlEvent.PauseOrStop:
                            PauseOrClose("PlayerControl");
                            break;
                        default:
                            // Unknown values throw here and are caught below, so they are only
                            // logged and never reach the caller.
                            throw new ArgumentOutOfRangeException();
                    }
                }
                catch (Exception exception)
                {
                    Logger.Warning(exception);
                }
            }
        }

        private async Task UpdateRecentPlayAsync() {
            if (!Zensatec.Configuration.GlobalConfig.Appearance.Config.SaveRecentPlay || mediaPlayer == null || context.GetLoadType() != LoadType.File)
                return;

            // Position is a fraction: 0.5 stores cachedPosition, while 0.005 or 0.995 removes the
            // file's entry.
            if (mediaPlayer.Position > 0.01 && mediaPlayer.Position < 0.99)
                await recentPlayManager.AddRecentPlay(context.CurrentFile, cachedPosition);
            else
                await recentPlayManager.RemoveRecentPlay(context.CurrentFile);
        }

        private async void PlayerView_EventMediaLoaded(object from)
        {
            if (mediaPlayer == null)
                return;

            var status = mediaPlayer.Status;
            // A reload is considered only when the player is idle, has a file path, and the URI is
            // neither a local video server nor a big-screen one.
            if ((status == MediaStatus.Stopped || status == MediaStatus.Ended || status == MediaStatus.NothingSpecial)
                && !string.IsNullOrWhiteSpace(context.CurrentFile?.FilePath)
                && !context.CurrentUri.IsLocalVideoServer() && !context.CurrentUri.IsBigScreenUri())
            {
                // If the source is not "AutoPlay", nothing happens in this branch.
                if (from?.ToString() == "AutoPlay")
                    await frameHelper.LoadFile(context.CurrentFile.FilePath);
            }
            else
            {
                // Every other case resumes playback directly.
                mediaPlayer.Play();
            }
        }
    }
}
