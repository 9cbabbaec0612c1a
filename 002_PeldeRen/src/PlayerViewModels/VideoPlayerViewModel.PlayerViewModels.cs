using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Player;
using FirstFloor.ModernUI.Presentation;
using PeldeRen.Client.Player;
using Torlatro.DmEngine;
using Torlatro.Injection.ModernUI;
using System;
using System.Collections.Generic;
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
            // Fire-and-forget: the task is not awaited, so exceptions from the background work are
            // not seen here.
            Task.Run(() => RunBackgroundWorkAsync());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectPreferredSubtitle()
        {
            // Reset before any early return, so an empty preference leaves no track index from a
            // previous video.
            subtitleTrackIndex = -1;
            var videoSubtitleName = GlobalConfig.Video.Config.PreferredSubtitleName;
            if (string.IsNullOrEmpty(videoSubtitleName))
                return;
            // Both the ASCII comma and the full-width comma separate names; empty entries from
            // doubled or trailing separators are dropped.
            var subtitleNames = videoSubtitleName.Split(new[] {",", "，"},
                StringSplitOptions.RemoveEmptyEntries);
            var audioTrackList = ((IPlayerKernel) mediaPlayer).GetSubtitleList();
            TrackInfo selectedTrackInfo = null;
            // Names are tried in the order the user listed them; once a match is found, later
            // names are skipped, so the first listed name present in the track list wins.
            for (var i = 0; i < subtitleNames.Length; i++)
            {
                var nameInList = subtitleNames[i];
                if (null == selectedTrackInfo)
                    selectedTrackInfo = audioTrackList.FirstOrDefault(x => x.TrackName == nameInList);
            }

            // With no match the current subtitle track is left as it is.
            if (null != selectedTrackInfo)
                ShiftSubtitleTrack(mediaPlayer, selectedTrackInfo.TrackId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetMediaSource()
        {
            // The previous dispatcher is disposed before it is replaced, so only one instance ever
            // exists.
            if (mediaSource != null)
            {
                ((IDisposable) mediaSource).Dispose();
                mediaSource = null;
            }

            // With comments disabled the field stays null.
            if (playerContext.CommonOptions.EnableDanmaku)
                mediaSource = new AppHost(renderSurface, playerContext, renderSettings);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeCommands()
        {
            InitCommand = new RelayCommand(Init);
            ResizeCommand = new RelayCommand(OnSizeChanged);
            PlayCommand = new RelayCommand(OpenAsync);
            PauseCommand = new RelayCommand(CloseAsync);
            StopCommand = new RelayCommand(Stop);
            RewindCommand = new RelayCommand(Rewind);
            LargeRewindCommand = new RelayCommand(LargeRewind);
            ForwardCommand = new RelayCommand(Forward);
            LargeForwardCommand = new RelayCommand(LargeForward);
            PlayPreviousItemCommand = new RelayCommand(PlayPreviousItemAsync);
            PlayNextItemCommand = new RelayCommand(PlayNextItemAsync);
#pragma warning disable 4014
            SeekCommand = new RelayCommand(SyncProgress);
#pragma warning restore 4014
            SendCommentCommand = new RelayCommand(ProcessCommentAsync);
            ShiftCommentsCommand = new RelayCommand(ShiftCommentsAsync);
            RestoreCurrentTimeCommand = new RelayCommand(UpdateCurrentTime);
            SeekProgressCommand = new RelayCommand(SeekProgress);
            ChangeAspectRatioCommand = new RelayCommand(ApplyAspectRatio);
            SetPlaybackRateCommand = new RelayCommand(SetPlaybackRateAsync);
            ShiftSubtitleCommand = new RelayCommand(ShiftSubtitleAsync);
            SwitchSubtitleOnOffCommand = new RelayCommand(SwitchSubtitleOnOff);
            ShiftAudioCommand = new RelayCommand(ShiftAudioAsync);
            NextFrameCommand = new RelayCommand(StepFrame);
            ShareScreenCommand = new RelayCommand(ShareScreen);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyDanmakuFilters()
        {
            // Each filter argument is negated, so a set SysFilter flag turns that comment mode
            // off.
            OmFilter.SetTextModeFilter((IEnumerable<VisualDmItem>) ((VisualItemCollection) Context).VisualDmItems,
                "Normal", !GlobalConfig.Filter.Config.SysFilterNormal);
            OmFilter.SetTextModeFilter((IEnumerable<VisualDmItem>) ((VisualItemCollection) Context).VisualDmItems, "Top",
                !GlobalConfig.Filter.Config.SysFilterTop);
            OmFilter.SetTextModeFilter((IEnumerable<VisualDmItem>) ((VisualItemCollection) Context).VisualDmItems,
                "Bottom", !GlobalConfig.Filter.Config.SysFilterBottom);
            OmFilter.SetTextModeFilter((IEnumerable<VisualDmItem>) ((VisualItemCollection) Context).VisualDmItems,
                "Colored", !GlobalConfig.Filter.Config.SysFilterColor);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyPlaybackRate(float playbackRate)
        {
            PlayPositionManager.UpdatePlayPositionTo(playerView, playbackRate);
            // The seek UI is refreshed from the cached position after the rate change.
            UpdateManager.UpdateSeekUiTo(playerView, cachedPosition);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyAspectRatio(object parameter)
        {
            if (parameter == null)
                return;
            if (mediaPlayer == null)
                return;
            // The parameter must be text that double.Parse accepts under the current culture;
            // anything else throws and the player is left unchanged.
            var aspectRatio = double.Parse(parameter.ToString());
            // Zero is the "reset" value: the ratio is recomputed from the video's own size, so
            // 1920x1080 gives 1.777…; the 0.001 tolerance covers a parsed "0" or "0.0".
            if (Math.Abs(aspectRatio) < 0.001)
            {
                var videoSize = ((IPlayerKernel) mediaPlayer).GetVideoSize();
                ((IPlayerKernel) mediaPlayer).SetAspectRatio((double) videoSize.Width / videoSize.Height);
            }
            else
            {
                ((IPlayerKernel) mediaPlayer).SetAspectRatio(aspectRatio);
            }

            // The stored option keeps the parsed value, so a reset is remembered as 0 rather than
            // as the computed ratio.
            playerContext.CommonOptions.AspectRatio = aspectRatio;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StepFrame(object parameter)
        {
            // The field is copied into a local so the null check and the call use the same
            // instance.
            var player = mediaPlayer;
            if (null == player)
                return;
            ((IPlayerKernel) player).NextFrame();
        }
    }
}
