/*
 * Connects an injected player kernel and a comment renderer (the `story` field) to a WPF host
 * element, and exposes time, progress, volume, title and state for binding. The constructor reads
 * the initial settings, builds the commands and subscribes to configuration saves,
 * comment-collection changes and EventHub requests for control, seeking, volume and time shifts.
 * `InitializeAsync` then takes the kernel from the context and sets up the view in a fixed order:
 * events, video element, media info, comments, subtitle, filters, rate, tips and history. Kernel
 * state and duration events are passed to the UI thread through `DispatcherInvoker`. Until
 * `AttachPlayerEvents` runs, `mediaPlayer` is null, and the seek and time methods return early in
 * that case.
 */
namespace PlayerViewModels
{
    #region Using Directives

    using global::Torlatro.Injection.ModernUI;
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;

    using App.UiDispatch;

    using Zensatec.Configuration;
    using Zensatec.Player;
    using Zensatec.Player.Effects;
    using Zensatec.ClientModel;

    using PeldeRen.Client.Player;
    using Torlatro.EventService;
    using Torlatro.Injection;
    using App.Notifications;
    using CommentInjection;
    #endregion

    /// <summary>
    /// ViewModel of the video player.
    /// </summary>
    internal partial class VideoPlayerViewModel : InjectedNotifyPropertyChanged, IDisposable, IVideoPlayerViewModel
    {
        /// <summary>
        /// The services are resolved from the default injection context when the object is built.
        /// `story` is the comment renderer that later methods start, pause, seek, resize and clean.
        /// </summary>
        private readonly IContext context = InjectionContext.Default.GetObject<IContext>();
        private readonly IStory story = InjectionContext.Default.GetObject<IStory>();
        private readonly IPlayListManager playListManager = InjectionContext.Default.GetObject<IPlayListManager>();
        private readonly IFrameHelperManager frameHelper = InjectionContext.Default.GetObject<IFrameHelperManager>();
        private readonly IUserManager userManager = InjectionContext.Default.GetObject<IUserManager>();
        private readonly ICommentManager commentManager = InjectionContext.Default.GetObject<ICommentManager>();
        private readonly IRecentPlayManager recentPlayManager = InjectionContext.Default.GetObject<IRecentPlayManager>();
        /// <summary>
        /// Receives the video element, or its outermost shader layer, in `ApplyAnime4KEffects`.
        /// `RefreshMediaInfo` calls `host.Child`, so it must run after that method.
        /// </summary>
        private readonly Decorator host;
        /// <summary>
        /// Null until `AttachPlayerEvents` copies the kernel from the context.
        /// </summary>
        private IPlayerKernel mediaPlayer;
        /// <summary>
        /// When this is not null, `SyncDanmakuItems` switches the renderer to stream mode.
        /// </summary>
        private IStory mediaSource;
        /// <summary>
        /// `RefreshTime` copies this value into `CurrentTime`.
        /// </summary>
        private TimeSpan cachedPosition;
        /// <summary>
        /// -1 means no particular track was chosen, so `IsSubtitleTrackToRestore` accepts any track
        /// with a positive Id.
        /// </summary>
        private int subtitleTrackIndex = -1;
        private bool appletExpanding;
        private bool graphicOptimizeEnabled;
        private double progress;
        private TimeSpan currentTime;
        private TimeSpan totalTime;
        private string currentMatchName;
        private int volume;
        private string volumeText;
        private double previewBarHeight;
        private MediaStatus currentState;
        private bool isSeekMode;
        private bool isSending;
        private bool isCommentOn;
        private bool isInFullScreen;
        private string inputingComment;
        private bool isPlaying;
        private ObservableCollection<NotificationItem> systemTipsCollection = new ObservableCollection<NotificationItem>();

        /// <summary>
        /// The view hands over the element that holds the video and the canvas the comments are
        /// drawn on.
        /// </summary>
        public VideoPlayerViewModel(Decorator host, Canvas commentCanvas)
        {
            // Fields are set directly rather than through properties, so no change notifications
            // are raised and no volume is pushed yet, because no kernel is attached until
            // `InitializeAsync`.
            this.host = host;
            this.story.SetCanvas(commentCanvas);
            this.volume = GlobalConfig.Video.Config.Volume;
            this.isCommentOn = !this.context.Options.IsCommentOff;
            this.graphicOptimizeEnabled = GlobalConfig.Video.Config.EnableGraphicOptimize;
            this.previewBarHeight = GlobalConfig.Appearance.Config.PreviewBarHeight;
            InitializeCommands();
            // Saved comment appearance refreshes the renderer's text effect. Added or removed
            // comment items are forwarded to the renderer one change at a time.
            GlobalConfig.CommentAppearance.Saved += this.OnCommentAppearanceSaved;
            GlobalConfig.Appearance.Saved += this.OnAppearanceRefreshed;
            this.context.VisualItemCollection.VisualDmItemsChanged += this.OnVisualDmItemsChanged;
            // External requests for control, seeking to a fraction, volume and time shifts arrive
            // through EventHub and are routed to these async handlers.
            EventHub.RegisterEventHandler<PlayerControlEvent>("PlayerControl", HandleControlEventAsync);
            EventHub.RegisterEventHandler<float>(PeldeRen.Client.WebHost.Events.SetPlayerPosition, SeekAsync);
            EventHub.RegisterEventHandler<int>(PeldeRen.Client.WebHost.ZensatecPlayerEvent.SetVolume, SetVolumeAsync);
            EventHub.RegisterEventHandler<float>("/TvApp/SetCurrentPlayingDanmakuShiftedTime", ShiftPositionAsync);
        }

        public ICommand InitCommand { get; set; }
        public ICommand PlayCommand { get; set; }
        public ICommand PauseCommand { get; set; }
        public ICommand StopCommand { get; set; }
        public ICommand FullScreenCommand { get; set; }
        public ICommand RestoreCommand { get; set; }
        public ICommand RewindCommand { get; set; }
        public ICommand LargeRewindCommand { get; set; }
        public ICommand ForwardCommand { get; set; }
        public ICommand LargeForwardCommand { get; set; }
        public ICommand PlayPreviousItemCommand { get; set; }
        public ICommand PlayNextItemCommand { get; set; }
        public ICommand SeekCommand { get; set; }
        public ICommand SendCommentCommand { get; set; }
        public ICommand ResizeCommand { get; set; }
        public ICommand RestoreCurrentTimeCommand { get; set; }
        public ICommand SeekProgressCommand { get; set; }
        public ICommand ChangeAspectRatioCommand { get; set; }
        public ICommand ShiftCommentsCommand { get; set; }
        public ICommand ShiftSubtitleCommand { get; set; }
        public ICommand SwitchSubtitleOnOffCommand { get; set; }
        public ICommand ShiftAudioCommand { get; set; }
        public ICommand SetPlaybackRateCommand { get; set; }
        public ICommand NextFrameCommand { get; set; }
        public ICommand ShareScreenCommand { get; set; }

        /// <summary>
        /// Takes the loaded player and its comments into the view: events, video element, overlay,
        /// title, preferred subtitle, filters and the play history.
        /// </summary>
        private async Task InitializeAsync()
        {
            // The order matters: `AttachPlayerEvents` sets `mediaPlayer`, which
            // `ApplyAnime4KEffects` and the playback rate line use. `ApplyAnime4KEffects` fills
            // `host.Child`, which `RefreshMediaInfo` then invalidates.
            AttachPlayerEvents();
            ApplyAnime4KEffects();
            ResetMediaSource();
            RefreshMediaInfo();
            SyncDanmakuItems();
            SelectPreferredSubtitle();
            ApplyDanmakuFilters();
            // The player's rate is changed only when the options carry a value; otherwise the
            // kernel keeps its own rate.
            if (this.context.Options.PlaybackRate.HasValue)
                this.mediaPlayer.PlaybackRate = this.context.Options.PlaybackRate.Value;
            // The playback tips of this file are shown one by one at their times.
            var commentLoader = new CommentLoader();
            // Clearing first keeps tips from an earlier initialisation out of the list. Scheduling
            // runs only after every loaded tip has been added.
            SystemTipsCollection.Clear();
            foreach (var tip in await commentLoader.LoadCommentsAsync())
                SystemTipsCollection.Add(tip);
            commentLoader.ScheduleItemActions(SystemTipsCollection);
            // The play history is written last, after the view and the tips are ready.
            await UpdatePlayHistory();
        }

        private Task RunBackgroundWorkAsync() => UpdatePlayHistory();

        private void RefreshTime() => CurrentTime = cachedPosition;

        /// <summary>
        /// Passes true as the `loadNext` argument that `EndPlayback` otherwise takes from its
        /// caller.
        /// </summary>
        private void OnEndReached(object sender, EventArgs e) => HandlePlaybackEnded(true);

        private void EndPlayback(bool loadNext) => HandlePlaybackEnded(loadNext);

        private void ShareScreen(object preferNative)
        {
            // Item1 false: only the application window; Item2: the kernel's own screenshot.
            EventHub.Enqueue(PeldeRen.Client.EventHubEvents.TakeScreenshot, new Tuple<bool, bool>(false, preferNative is bool native ? native : GlobalConfig.SaveScreen.Config.PreferNative));
        }

        /// <summary>
        /// Example: with `subtitleTrackIndex` 3, only the track with Id 3 matches. With -1 or 0,
        /// every track whose Id is above 0 matches.
        /// </summary>
        private bool IsSubtitleTrackToRestore(TrackInfo track) => this.subtitleTrackIndex > 0 ? track.Id == this.subtitleTrackIndex : track.Id > 0;

        private static long GetEventTime(MediaPlayerTimeChangedEventArgs e) => e.NewTime;
        private static float GetEventPosition(MediaPlayerPositionChangedEventArgs e) => e.NewPosition;
        /// <summary>
        /// Milliseconds to `TimeSpan`, e.g. 90000 gives 1:30.
        /// </summary>
        private static TimeSpan ToTimeSpan(long milliseconds) => TimeSpan.FromMilliseconds(milliseconds);
        private static void SetEngineTime(IStory engine, float seconds) => engine.CurrentTime = seconds;
        /// <summary>
        /// Seconds to milliseconds: 12.5 gives 12500. The cast truncates any fraction of a
        /// millisecond.
        /// </summary>
        private static long GetSourceTime(IStory source) => (long)(source.CurrentTime * 1000);
        /// <summary>
        /// Dividing by `1000f` keeps the fraction: 12500 gives 12.5 seconds rather than 12.
        /// </summary>
        private static void SetSourceTime(IStory source, long milliseconds) => source.CurrentTime = milliseconds / 1000f;
        private static float GetPlayerPosition(IPlayerKernel player) => player.Position;
        private static long GetPlayerLength(IPlayerKernel player) => player.VideoDuration;
        private static void SetPlayerVolume(IPlayerKernel player, int value) => player.Volume = value;
        private static void StopPlayer(IPlayerKernel player) => player.Stop();
        private static void ReleaseEngine(IStory engine) => engine.Clean();
        private static void ShiftSubtitleTrack(IPlayerKernel player, int trackId) => player.SubtitleId = trackId;
        private static string FormatString(string format, string value) => string.Format(format, value);
        private static void SaveConfig<T>(ConfigurationManager<T> configuration) where T : ConfigurationBase, new() => configuration.Save();

        /// <summary>
        /// Holds the status of one state change until the UI thread applies it.
        /// </summary>
        private class MediaStateHandler
        {
            public VideoPlayerViewModel viewModel;
            public MediaStatus status;

            public void StartPlayback()
            {
                // Sets the bound state and then starts the renderer, so comments move only when
                // the player reports Playing.
                viewModel.CurrentState = status;
                viewModel.story.Begin();
            }

            public void ApplyStatusAndPause()
            {
                // Every status other than Playing, such as paused, stopped or ended, pauses the
                // renderer while keeping its items.
                viewModel.CurrentState = status;
                viewModel.story.Pause();
            }
        }

        /// <summary>
        /// Holds the position of one change until the UI thread applies it.
        /// </summary>
        private class PositionChangeState
        {
            public VideoPlayerViewModel viewModel;
            public float newPosition;

            public void ApplyProgress() => viewModel.Progress = newPosition;
        }

        /// <summary>
        /// Previews a seek target given as a fraction of the media length.
        /// A negative value shows the offset to the target instead of moving the time.
        /// </summary>
        /// <param name="position">Fraction of the media length.</param>
        private void PreviewSeekPosition(object position)
        {
            // Without a player or a positive duration, no preview can be computed and nothing
            // changes.
            if (this.mediaPlayer == null || this.mediaPlayer.VideoDuration <= 0)
            {
                return;
            }

            // The parameter must be a boxed double, because the cast unboxes it and does not
            // convert it.
            var progress = (double)position;
            if (progress >= 0)
            {
                // Example: with a duration of 600000 ms and a value of 0.25, `CurrentTime` becomes
                // 2:30.
                this.CurrentTime = TimeSpan.FromMilliseconds(this.mediaPlayer.VideoDuration * progress);
                return;
            }

            // Example: with a duration of 600000 ms, a value of -0.5 and a position of 0.4, the
            // target is 300000 ms and the offset is +60000 ms, so the message reads "+01:00.000 /
            // 05:00.000".
            var targetTime = TimeSpan.FromMilliseconds(this.mediaPlayer.VideoDuration * Math.Abs(progress));
            double offset = this.mediaPlayer.VideoDuration * (Math.Abs(progress) - this.mediaPlayer.Position);
            var offsetTime = TimeSpan.FromMilliseconds(offset);

            // Custom `TimeSpan` formats print no sign, so the sign is prepended from `offset`.
            // Hours appear only when they are above zero.
            string result = offsetTime.Hours > 0 ? @"hh\:mm\:ss\.fff" : @"mm\:ss\.fff";
            string text = (offset >= 0 ? "+" : "-") + offsetTime.ToString(result);
            text = text + " / " + targetTime.ToString(targetTime.Hours > 0 ? @"hh\:mm\:ss\.fff" : @"mm\:ss\.fff");

            // The text is shown as a pushed message, and the displayed time is left unchanged.
            EventHub.Enqueue("MessagePushEvent", text);
        }

        /// <summary>
        /// Adjusts the comment renderer to the new render surface size.
        /// </summary>
        /// <param name="size">New <see cref="Size"/> of the surface.</param>
        private void OnSizeChanged(object size)
        {
            // The parameter must be a boxed `Size`. The renderer is resized in device-independent
            // units.
            var newSize = (Size)size;
            this.story.Resize(newSize.Width, newSize.Height);
        }

        /// <summary>
        /// Moves playback and comments to the given progress (from 0 to 1).
        /// </summary>
        /// <param name="value">New progress.</param>
        private void SyncProgress(object value)
        {
            if (this.mediaPlayer == null)
            {
                return;
            }

            // Non-seekable media, such as some streams, ignores progress requests.
            if (!this.mediaPlayer.Seekable)
            {
                return;
            }

            var progress = Convert.ToDouble(value);
            // Player, bound progress and renderer are all moved. Example: 0.5 of 1200000 ms seeks
            // the comments to 10:00.
            this.mediaPlayer.Position = (float)progress;
            this.Progress = progress;
            var time = TimeSpan.FromMilliseconds(progress * this.mediaPlayer.VideoDuration);
            this.story.Seek(time);
        }

        /// <summary>
        /// Takes the current player and subscribes to its events.
        /// </summary>
        private void AttachPlayerEvents()
        {
            Trace.WriteLine("Attaching player events");
            // The kernel is read from the context each time, so this method must run before any
            // other member that uses `mediaPlayer`.
            this.mediaPlayer = this.context.PlayerKernel;
            // The volume is applied before any event subscription.
            this.mediaPlayer.Volume = this.Volume;

            this.mediaPlayer.PlayerPositionChanged += this.OnPositionChanged;
            this.mediaPlayer.TimeChanged += this.OnTimeChanged;
            this.mediaPlayer.MediaEnded += this.OnEndReached;
            this.mediaPlayer.DurationChanged += this.OnDurationChanged;
            this.mediaPlayer.StateChanged += this.OnStateChanged;
        }

        /// <summary>
        /// Puts the video element into the host, wrapped in Anime4K shader layers when enabled.
        /// </summary>
        private void ApplyAnime4KEffects()
        {
            // Each stage's `Border` wraps the previous element, so stage 1 is innermost and stage
            // 4 is outermost. WPF applies an inner element's effect before its parent's, which
            // runs the stages from 1 to 4.
            var element = this.mediaPlayer.GetUiElement();

            if (GlobalConfig.Video.Config.EnableAnime4K)
            {
                // High-quality scaling is set on the bare video element before it is wrapped.
                RenderOptions.SetBitmapScalingMode(element, BitmapScalingMode.HighQuality);

                var firstStage = new Border();
                firstStage.Name = "Anime4KStage1";
                firstStage.Child = element;
                firstStage.Effect = new Anime4KEffect("Anime4K_Stage1");
                element = firstStage;

                var secondStage = new Border();
                secondStage.Name = "Anime4KStage2";
                secondStage.Child = element;
                secondStage.Effect = new Anime4KEffect("Anime4K_Stage2");
                element = secondStage;

                var thirdStage = new Border();
                thirdStage.Name = "Anime4KStage3";
                thirdStage.Child = element;
                thirdStage.Effect = new Anime4KEffect("Anime4K_Stage3");
                element = thirdStage;

                var fourthStage = new Border();
                fourthStage.Name = "Anime4KStage4";
                fourthStage.Child = element;
                fourthStage.Effect = new Anime4KEffect("Anime4K_Stage4");
                element = fourthStage;
            }

            // The host gets the outermost element: the plain video when Anime4K is off, or the
            // stage-4 border when it is on.
            this.host.Child = element;
            Panel.SetZIndex(element, 1);
        }

        /// <summary>
        /// Reloads all visual comment items into the renderer.
        /// </summary>
        private void SyncDanmakuItems()
        {
            Trace.WriteLine("Syncing danmaku items");
            // A full reload: the renderer is cleaned and reinitialised, then receives every
            // current visual item. `OnVisualDmItemsChanged` applies only incremental changes.
            this.story.Clean();
            this.story.Initialize();
            this.story.IsStreamMode = this.mediaSource != null;
            this.story.AddItems((this.context.VisualItemCollection).VisualDmItems);
        }

        /// <summary>
        /// Handles <see cref="VisualItemCollection.VisualDmItemsChanged"/> event.
        /// </summary>
        /// <param name="sender">Object triggered the event.</param>
        /// <param name="e">Event data.</param>
        private void OnVisualDmItemsChanged(object sender, DmItemChangedEventArgs e)
        {
            // Only Add and Remove are forwarded. Other collection actions leave the renderer
            // unchanged until the next full sync.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                this.story.AddItems(e.NewAddedDmItems);
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                this.story.RemoveItems(e.RemovedDmItems);
            }
        }

        /// <summary>
        /// Resets time values and shows the name of the current media.
        /// </summary>
        private void RefreshMediaInfo()
        {
            Trace.WriteLine("Refreshing media info");
            // Time values are reset before the new media reports its own duration and position.
            Progress = 0;
            CurrentTime = TimeSpan.Zero;
            TotalTime = TimeSpan.Zero;

            if (this.context.CurrentMatch != null)
            {
                // Example: the anime title "A" with episode "B" shows "A - B". With an empty
                // episode title it shows "A". Without a match, the file name is shown, or an empty
                // string when there is no file.
                CurrentMatchName = this.context.CurrentMatch.AnimeTitle + (string.IsNullOrEmpty(this.context.CurrentMatch.EpisodeTitle) ? "" : " - " + this.context.CurrentMatch.EpisodeTitle);
            }
            else
            {
                CurrentMatchName = this.context.CurrentFile == null ? "" : Path.GetFileName(this.context.CurrentFile.FilePath);
            }

            this.host.Child.InvalidateVisual();
            // The renderer is emptied here; `SyncDanmakuItems` fills it again when it is called
            // afterwards, as in `InitializeAsync`.
            this.story.Clean();
        }

        /// <summary>
        /// Handles configuration change event.
        /// </summary>
        /// <param name="sender">Object triggered the event.</param>
        /// <param name="e">Event data.</param>
        private void OnCommentAppearanceSaved(object sender, ConfigurationRefreshedEventArgs<CommentAppearanceSettings> e)
        {
            this.story.RefreshTextEffect();
        }

        /// <summary>
        /// Gets whether app bar in navigation page is expanding.
        /// </summary>
        public bool IsAppletExpanding
        {
            get
            {
                return this.appletExpanding;
            }

            set
            {
                // No equality check: every assignment raises the notification.
                this.appletExpanding = value;
                this.OnPropertyChanged(nameof(IsAppletExpanding));
            }
        }

        /// <summary>
        /// Gets and sets value for <see cref="IsGraphicOptimizeEnabled"/>.
        /// </summary>
        public bool IsGraphicOptimizeEnabled
        {
            get
            {
                return this.graphicOptimizeEnabled;
            }

            set
            {
                this.graphicOptimizeEnabled = value;
                this.OnPropertyChanged(nameof(IsGraphicOptimizeEnabled));

                // Writes the in-memory video setting and publishes the new flag on `UIEvents`.
                GlobalConfig.Video.Config.EnableGraphicOptimize = this.graphicOptimizeEnabled;
                EventHub.Enqueue("UIEvents", this.graphicOptimizeEnabled);
            }
        }

        /// <summary>
        /// Unsubscribes events.
        /// </summary>
        public void Dispose()
        {
            // Removes the handlers for comment appearance saves and comment-item changes.
            Zensatec.Configuration.GlobalConfig.CommentAppearance.Saved -= this.OnCommentAppearanceSaved;
            this.context.VisualItemCollection.VisualDmItemsChanged -= this.OnVisualDmItemsChanged;
        }

        /// <summary>
        /// Updates <see cref="CurrentTime"/> from the position of the player.
        /// </summary>
        /// <param name="state">Unused.</param>
        public void UpdateCurrentTime(object state)
        {
            if (this.mediaPlayer == null || this.mediaPlayer.VideoDuration <= 0)
            {
                return;
            }

            // Position is a fraction, so multiplying it by the duration gives milliseconds: 0.1 ×
            // 600000 gives 60000, which is 1:00.
            float time = this.mediaPlayer.Position * this.mediaPlayer.VideoDuration;
            // A NaN position would make `TimeSpan.FromMilliseconds` throw, so that update is
            // skipped.
            if (float.IsNaN(time))
            {
                return;
            }

            CurrentTime = TimeSpan.FromMilliseconds(time);
        }

        /// <summary>
        /// Handles <see cref="IEventBroker.StateChanged"/> event.
        /// </summary>
        /// <param name="sender">Object triggered the event.</param>
        /// <param name="e">Event data.</param>
        private void OnStateChanged(object sender, MediaStateChangedEventArgs e)
        {
            var handler = new MediaStateHandler();
            handler.viewModel = this;
            handler.status = e.NewStatus;
            Debug.WriteLine(handler.status.ToString());

            if (handler.status == MediaStatus.Playing)
            {
                DispatcherInvoker.BeginInvokeOnUiThread(new Action(handler.StartPlayback), DispatcherPriority.Normal);
            }
            else
            {
                DispatcherInvoker.BeginInvokeOnUiThread(new Action(handler.ApplyStatusAndPause), DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Handles <see cref="IEventBroker.DurationChanged"/> event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDurationChanged(object sender, MediaDurationChangedEventArgs e)
        {
            TimeSpan newTime;
            try
            {
                // If the conversion throws, for example for a value outside the `TimeSpan` range,
                // the total time falls back to zero.
                newTime = TimeSpan.FromMilliseconds(e.NewDuration);
            }
            catch
            {
                newTime = new TimeSpan(0, 0, 0);
            }
            // The new total is captured in a local so that the UI thread assigns the value from
            // this event.
            DispatcherInvoker.BeginInvokeOnUiThread(new Action(() => TotalTime = newTime), DispatcherPriority.Normal);
        }
    }
}
