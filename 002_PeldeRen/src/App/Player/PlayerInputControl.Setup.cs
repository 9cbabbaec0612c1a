/*
 * Builds the player page. The constructor makes the view model from the video host and comment
 * canvas, splits the data contexts, and subscribes to hub events for applets, progress hints,
 * full-screen changes and the colour effect. Small one-line wrappers give the rest of the class
 * the view model's commands and state. A stack records the applets the side panel has shown, so
 * stepping back pops it and an empty stack closes the panel. Full screen ends either by closing a
 * PlayerDialog that hosts the grid or by restoring the grid as content.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.Notifications;
using FirstFloor.ModernUI.Windows.Controls;
using FullScreenPlayer;
using PeldeRen.Client.Player;
using PlayerViewModels;
using TabPages;
using Torlatro.DmEngine;
using Torlatro.EventService;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Zensatec.ClientModel;
using Zensatec.Player;

namespace App.Player
{
    internal partial class PlayerInputControl : InjectedUserControl
    {
        /// <summary>
        /// Both services are resolved from the default injection context when the control is
        /// created, before the constructor body runs.
        /// </summary>
        private readonly IContext Context = InjectionContext.Default.GetObject<IContext>();
        private readonly IFrameHelperManager frameHelper = InjectionContext.Default.GetObject<IFrameHelperManager>();
        private readonly IVideoPlayerViewModel playerHost;
        private readonly DmItem currentDanmaku = new DmItem();
        /// <summary>
        /// The top of the stack is the applet on screen now; older ones lie below it.
        /// </summary>
        private readonly Stack<TabPageItem> appletHistory = new Stack<TabPageItem>();
        private Point startPoint;
        private int baseProgress;
        private int lastTapTime;
        private int lastTapTime2;
        private GestureState gestureState = GestureState.Tap;
        private double pendingValue;

        public PlayerInputControl()
        {
            InitializeComponent();
            // This has to follow InitializeComponent, because videoHost and DmCanvas are the XAML
            // elements it creates and would still be null before it.
            playerHost = new VideoPlayerViewModel(videoHost, DmCanvas);
            // The filter menu works on the comments; the rest of the view binds to the player.
            DataContext = Context.VisualItemCollection;
            RootGrid.DataContext = playerHost;
            RefreshFilterMenuChecks();
            // Each handler is keyed by an identity string. An applet item, a hint text, a
            // full-screen flag pair and the optimization switch are each routed to their own
            // method.
            EventHub.RegisterEventHandler<TabPageItem>(TabPageItem.IDENTITY, ShowAppletAsync);
            EventHub.RegisterEventHandler<string>(EventNames.AppEvent.Player.ShowProgessHint, ShowOnScreenTextAsync);
            EventHub.RegisterEventHandler<Tuple<bool, bool>>("VideoPlayerViewModel_OnTriggerFullScreenSet", ToggleFullScreenAsync);
            // The graphic optimization switch turns the deeper-colour effect of the picture on and off.
            EventHub.RegisterEventHandler<bool>("UIEvents", ApplyColorEffect);
            // The registration only reacts to later events, so the current setting is applied once
            // here as the page opens.
            ApplyColorEffect(playerHost.IsGraphicOptimizeEnabled);
            // Every size change of the comment canvas passes its new size to the view model, so
            // comment layout follows the canvas.
            DmCanvas.SizeChanged += (sender, e) => playerHost.ResizeCommand.Execute(e.NewSize);
            // The view model starts on Loaded, when the elements are in the tree, and is disposed
            // on Unloaded.
            Loaded += (sender, e) => playerHost.InitCommand.Execute(null);
            Unloaded += (sender, e) => playerHost.Dispose();
        }

        /// <summary>
        /// Shows the player in the frame; a big-screen address goes straight to the canvas window.
        /// </summary>
        public static void NavigateToPlayer(ModernFrame frame, bool isBigScreen)
        {
            var player = new PlayerInputControl();
            frame.Content = player;
            // Full screen is entered from Loaded, so the button's handler runs only after the
            // frame has shown the control.
            if (isBigScreen)
                player.Loaded += (sender, e) => player.FullScreenButton_Click(sender, e);
        }

        /// <summary>
        /// IsInputBlocked is true while the host is sending. The wrappers after it each read one
        /// property or return one command of the host, so the input code reaches the view model
        /// through them.
        /// </summary>
        private bool IsInputBlocked(IVideoPlayerViewModel host) => host.IsSending;
        private static bool IsElementFocused(UIElement element) => element.IsKeyboardFocused;
        private static void FocusElement(UIElement element) => element.Focus();
        private static bool IsFullScreen(IVideoPlayerViewModel host) => host.IsInFullScreen;
        private static void ExecuteCommand(ICommand command, object parameter) => command.Execute(parameter);
        private static ICommand GetExitFullScreenCommand(IVideoPlayerViewModel host) => host.RestoreCommand;
        private static ICommand GetEnterFullScreenCommand(IVideoPlayerViewModel host) => host.FullScreenCommand;
        private static ICommand GetSeekBackwardCommand(IVideoPlayerViewModel host) => host.RewindCommand;
        private static ICommand GetSeekBackwardFarCommand(IVideoPlayerViewModel host) => host.LargeRewindCommand;
        private static ICommand GetSeekForwardCommand(IVideoPlayerViewModel host) => host.ForwardCommand;
        private static ICommand GetSeekForwardFarCommand(IVideoPlayerViewModel host) => host.LargeForwardCommand;
        private static ICommand GetShiftCommentsCommand(IVideoPlayerViewModel host) => host.ShiftCommentsCommand;
        private static ICommand GetSpeedCommand(IVideoPlayerViewModel host) => host.SetPlaybackRateCommand;
        private static ICommand GetShiftSubtitleCommand(IVideoPlayerViewModel host) => host.ShiftSubtitleCommand;
        private static ICommand GetNextFrameCommand(IVideoPlayerViewModel host) => host.NextFrameCommand;
        private static ICommand GetSubtitleOnOffCommand(IVideoPlayerViewModel host) => host.SwitchSubtitleOnOffCommand;
        private static ICommand GetScreenshotCommand(IVideoPlayerViewModel host) => host.ShareScreenCommand;
        private static ICommand GetPreviousCommand(IVideoPlayerViewModel host) => host.PlayPreviousItemCommand;
        private static ICommand GetNextCommand(IVideoPlayerViewModel host) => host.PlayNextItemCommand;
        private static ICommand GetStartCommand(IVideoPlayerViewModel host) => host.PlayCommand;
        /// <summary>
        /// Only the Playing state maps to PauseCommand; any other state, such as paused or stopped,
        /// gets PlayCommand, so one key toggles between them.
        /// </summary>
        private static ICommand GetPlayPauseCommand(IVideoPlayerViewModel host) => host.CurrentState == MediaStatus.Playing ? host.PauseCommand : host.PlayCommand;
        private static MediaStatus GetMediaStatus(IVideoPlayerViewModel host) => host.CurrentState;
        /// <summary>
        /// Frame capture depends on the current kernel implementing ITakeScreenshot, whatever host
        /// is passed.
        /// </summary>
        private bool SupportsFrameCapture(IVideoPlayerViewModel host) => Context.PlayerKernel is ITakeScreenshot;
        private IPlayerKernel GetCurrentMedia(FrameworkElement host) => Context.PlayerKernel;
        private static System.Drawing.Size GetVideoSize(IPlayerKernel media) => media.VideoSize;
        private static void SetIsChecked(MenuItem item, bool isChecked) => item.IsChecked = isChecked;
        private static bool GetIsChecked(MenuItem item) => item.IsChecked;
        /// <summary>
        /// The volume wrappers call the wheel handlers with null event arguments, so those handlers
        /// must not read their arguments.
        /// </summary>
        private void ToggleCommentsOnOff(object sender, RoutedEventArgs e) => CommentOnOffButton_OnClick(sender, e);
        private void RaiseVolume() => OnVolumeUpWheel(this, null);
        private void LowerVolume() => OnVolumeDownWheel(this, null);
        private static string GetString(int number) => Resources2.StringResources.GetString(number);
        private static Visibility GetVisibility(UIElement element) => element.Visibility;
        private static void SetVisibility(UIElement element, Visibility visibility) => element.Visibility = visibility;
        private static bool IsNullOrEmpty(string text) => string.IsNullOrEmpty(text);
        private static string GetText(TextBox textBox) => textBox.Text;
        private static ContextMenu GetContextMenu(FrameworkElement element) => element.ContextMenu;
        private static void SetIsOpen(ContextMenu menu, bool isOpen) => menu.IsOpen = isOpen;
        /// <summary>
        /// The argument must be KeyEventArgs; any other object throws InvalidCastException.
        /// </summary>
        private static KeyboardDevice GetKeyboardDevice(object args) => ((KeyEventArgs)args).KeyboardDevice;
        private static ModifierKeys GetModifiers(KeyboardDevice device) => device.Modifiers;
        /// <summary>
        /// The runtime type must match exactly: an empty panel gives false, and so does a subclass
        /// of the given type.
        /// </summary>
        private bool IsAppletOpen(Type appletType) => AppletGrid.Content != null && AppletGrid.Content.GetType() == appletType;
        private Task OpenAppletAsync(TabPageItem item) => ShowAppletAsync(item);
        /// <summary>
        /// Reloads the file at the context's current path; the state argument is not read.
        /// </summary>
        private Task LoadAsync(object state) => frameHelper.LoadFile(Context.CurrentFile.FilePath);

        private Task CloseAppletAsync(object state)
        {
            // Clearing the history first means a later step back finds nothing and closes the
            // panel again.
            appletHistory.Clear();
            AppletTitleTextBlock.Text = null;
            AppletGrid.Content = null;
            playerHost.IsAppletExpanding = false;
            // Returns an already completed task, so awaiting callers continue at once.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Steps back to the applet shown before the current one, or closes the panel.
        /// </summary>
        private Task ShowPreviousAppletAsync(object state)
        {
            // The applet on screen is dropped first. If it was the only one, the panel closes. For
            // example, with two applets stacked, the first pop removes the current one and the
            // second pop takes the earlier one, which ShowAppletAsync shows.
            if (appletHistory.Count > 0)
                appletHistory.Pop();
            if (appletHistory.Count == 0)
                return CloseAppletAsync(state);
            var previous = appletHistory.Pop();
            return ShowAppletAsync(previous);
        }

        /// <summary>
        /// The player's full-screen commands: Item1 tells whether full screen is on already.
        /// </summary>
        private Task ToggleFullScreenAsync(Tuple<bool, bool> state)
        {
            // When full screen is on, hL9gHw4m3H leaves it; otherwise the full-screen button
            // handler enters it. Item2 is not read here.
            if (state.Item1)
                hL9gHw4m3H(this, null);
            else
                FullScreenButton_Click(this, null);
            return Task.FromResult(0);
        }

        /// <summary>
        /// The button of a playback tip runs its action; some tips close after it.
        /// </summary>
        private void OnTipButtonClick(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext must be a NotificationItem, or the cast throws.
            var item = (NotificationItem)((FrameworkElement)sender).DataContext;
            // A tip without a confirm action still closes when CloseAfterClick is set.
            item.GetConfirmAction()?.Invoke();
            if (item.CloseAfterClick)
                item.IsVisible = false;
        }

        /// <summary>
        /// The canvas window closed: the comments come back to the player.
        /// </summary>
        private void CanvasWindow_Closed(object sender, EventArgs e)
        {
            // Adding an element that is already a child of the grid would throw, so the canvas is
            // added back only when it is missing.
            if (!PlayerGrid.Children.Contains(DmCanvas))
                PlayerGrid.Children.Add(DmCanvas);
            BottomGrid.Visibility = Visibility.Visible;
            playerHost.IsInFullScreen = false;
        }

        /// <summary>
        /// Leaves full screen: closes the player dialog, and once it is closed puts the panel back.
        /// </summary>
        private void hL9gHw4m3H(object sender, RoutedEventArgs e)
        {
            if (Window.GetWindow(RootGrid) is PlayerDialog dialog)
            {
                dialog.Close();
                // When a dialog hosts the grid, the method ends after closing it; the content and
                // button changes below run only when the grid is shown in this control.
                return;
            }
            Content = RootGrid;
            // The restore button hides and the full-screen button shows, so only one of the two is
            // visible at a time.
            btnRestore.Visibility = Visibility.Collapsed;
            btnFullScreen.Visibility = Visibility.Visible;
        }
    }
}
