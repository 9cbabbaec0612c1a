/*
 * Connects the player's UI commands to playback actions and holds helpers that set up a loaded
 * video: picking the configured subtitle track, replacing the overlay's media source, applying the
 * four danmaku text-mode filters, changing the aspect ratio and stepping frames. The methods share
 * the view model's mediaPlayer, story, context and mediaSource fields, and read settings from
 * GlobalConfig. ApplyAspectRatio and StepFrame do nothing while no player is set.
 */
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Player;
using FirstFloor.ModernUI.Presentation;
using PeldeRen.Client.Player;
using Torlatro.DmEngine;
using Torlatro.Injection.ModernUI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace PlayerViewModels
{
    internal partial class VideoPlayerViewModel : InjectedNotifyPropertyChanged, IDisposable, IVideoPlayerViewModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunInBackground()
        {
            // The task from Task.Run is not awaited, so the caller returns at once and any
            // exception stays on that discarded task.
            Task.Run(() => RunBackgroundWorkAsync());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectPreferredSubtitle()
        {
            // The index is reset before the early return, so an empty preference still leaves it
            // at -1.
            subtitleTrackIndex = -1;
            var videoSubtitleName = GlobalConfig.Video.Config.PreferredSubtitleName;
            if (string.IsNullOrEmpty(videoSubtitleName))
                return;
            // Both the ASCII comma and the fullwidth comma separate names, and empty pieces such
            // as those from "A,,B" are dropped.
            var subtitleNames = videoSubtitleName.Split(new[] {",", "，"},
                StringSplitOptions.RemoveEmptyEntries);
            var audioTrackList = mediaPlayer.GetSubtitleList();
            TrackInfo selectedTrackInfo = null;
            for (var i = 0; i < subtitleNames.Length; i++)
            {
                var nameInList = subtitleNames[i];
                // Names are tried in their configured order and the first exact, case-sensitive
                // match wins. For example, with "Chinese,English" and only an "English" track,
                // "Chinese" finds nothing and "English" is chosen.
                if (null == selectedTrackInfo)
                    selectedTrackInfo = audioTrackList.FirstOrDefault(x => x.Name == nameInList);
            }

            // When no name matches, the current track is left as it is.
            if (null != selectedTrackInfo)
                ShiftSubtitleTrack(mediaPlayer, selectedTrackInfo.Id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetMediaSource()
        {
            // The previous source is released before it is replaced, so only one ever exists.
            if (mediaSource != null)
            {
                (mediaSource as IDisposable)?.Dispose();
                // Clearing the field here keeps it from pointing at a disposed object when the
                // check below does not assign a new one.
                mediaSource = null;
            }

            // A network stream with comments on keeps its time in the overlay; otherwise the field
            // stays null.
            if (!context.Options.IsCommentOff && context.GetLoadType() == LoadType.Network)
                mediaSource = story;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeCommands()
        {
            InitCommand = new RelayCommand(o => BeginInitialize());
            ResizeCommand = new RelayCommand(OnSizeChanged);
            PlayCommand = new RelayCommand(PlayOrReload);
            PauseCommand = new RelayCommand(PauseOrClose);
            StopCommand = new RelayCommand(o => StopVideo());
            // Only a boxed true counts as Ctrl being held; null or any other parameter passes
            // false.
            FullScreenCommand = new RelayCommand(o => ChangeFullScreen(o is bool ctrlKeyPressed && ctrlKeyPressed));
            RestoreCommand = new RelayCommand(o => ChangeFullScreen());
            RewindCommand = new RelayCommand(o => Rewind());
            // The Large commands call the same Rewind and Forward handlers with true.
            LargeRewindCommand = new RelayCommand(o => Rewind(true));
            ForwardCommand = new RelayCommand(o => Forward());
            LargeForwardCommand = new RelayCommand(o => Forward(true));
            PlayPreviousItemCommand = new RelayCommand(o => UpdatePlaylistPrev());
            PlayNextItemCommand = new RelayCommand(o => UpdatePlaylist());
            SeekCommand = new RelayCommand(SyncProgress);
            SendCommentCommand = new RelayCommand(Post);
            ShiftCommentsCommand = new RelayCommand(AdjustShiftTime);
            RestoreCurrentTimeCommand = new RelayCommand(UpdateCurrentTime);
            SeekProgressCommand = new RelayCommand(PreviewSeekPosition);
            ChangeAspectRatioCommand = new RelayCommand(ApplyAspectRatio);
            SetPlaybackRateCommand = new RelayCommand(Resetaudioms);
            ShiftSubtitleCommand = new RelayCommand(AdjustSubtitleDelay);
            SwitchSubtitleOnOffCommand = new RelayCommand(o => ToggleSubtitle());
            ShiftAudioCommand = new RelayCommand(Increaseastms);
            NextFrameCommand = new RelayCommand(StepFrame);
            ShareScreenCommand = new RelayCommand(ShareScreen);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyDanmakuFilters()
        {
            // Each mode receives the inverse of its SysFilter flag, so a set flag passes false for
            // that mode on the current item collection.
            VisualDmEngine.SetTextModeFilter(context.VisualItemCollection.VisualDmItems,
                "Normal", !GlobalConfig.Filter.Config.SysFilterNormal);
            VisualDmEngine.SetTextModeFilter(context.VisualItemCollection.VisualDmItems, "Top",
                !GlobalConfig.Filter.Config.SysFilterTop);
            VisualDmEngine.SetTextModeFilter(context.VisualItemCollection.VisualDmItems,
                "Bottom", !GlobalConfig.Filter.Config.SysFilterBottom);
            VisualDmEngine.SetTextModeFilter(context.VisualItemCollection.VisualDmItems,
                "Colored", !GlobalConfig.Filter.Config.SysFilterColor);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyPlaybackRate(float playbackRate)
        {
            // The value is written to the overlay's ShiftTime rather than to the media player.
            story.ShiftTime = playbackRate;
            // The overlay is moved to the cached position so the new shift shows at once.
            story.Seek(cachedPosition);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyAspectRatio(object parameter)
        {
            if (parameter == null)
                return;
            if (mediaPlayer == null)
                return;
            // The parameter must be text that double.Parse accepts under the invariant culture;
            // anything else throws and the player is left unchanged.
            var aspectRatio = double.Parse(Convert.ToString(parameter, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            // Values within 0.001 of zero select the video's own shape. For example, "0" on a
            // 1920x1080 video sets 1920/1080 ≈ 1.78.
            if (Math.Abs(aspectRatio) < 0.001)
            {
                var videoSize = mediaPlayer.VideoSize;
                mediaPlayer.SetAspectRatio((double) videoSize.Width / videoSize.Height);
            }
            else
            {
                mediaPlayer.SetAspectRatio(aspectRatio);
            }

            // The parsed value is stored, not the computed one, so "0" is saved as 0 and keeps
            // meaning the video's own shape.
            context.Options.AspectRatio = aspectRatio;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StepFrame(object parameter)
        {
            // Copying the field to a local keeps the null check and the call on the same
            // reference, even if the field changes in between.
            var player = mediaPlayer;
            if (null == player)
                return;
            player.NextFrame();
        }
    }
}
