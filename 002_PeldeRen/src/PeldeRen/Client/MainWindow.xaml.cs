/*
 * Sets up the main window when it loads: applies the theme mode, font and background image from
 * the global appearance settings, and subscribes window actions to named events on the event hub.
 * Background and theme are applied once at load and then again whenever their events fire. The
 * load step also raises the thread-pool minimums and caps the animation frame rate. It then wires
 * the tray icon's double-click and context menu, and logs every button click inside the window.
 * Message boxes requested through events are shown on the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FirstFloor.ModernUI.Presentation;
using Torlatro.EventService;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Torlatro.EventService.Event;
using FirstFloor.ModernUI.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Threading;
using Zensatec.ClientModel;
using Microsoft.Win32;
using Torlatro.Log;
using System.Diagnostics;
using Hardcodet.Wpf.TaskbarNotification;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using App.UiDispatch;
using Application = System.Windows.Application;
using Brush = System.Windows.Media.Brush;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Zensatec.Configuration;
using System.Windows.Media.Effects;

namespace PeldeRen.Client
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : InjectedModernWindow
    {
        /// <summary>
        /// Marked for injection; the constructor does not set it.
        /// </summary>
        [Inject]
        public IFrameHelperManager FrameHelperManager { get; set; }
        /// <summary>
        /// The view model is created after the XAML and handlers are wired. DataContext is assigned
        /// last, so bindings resolve against a ready view model.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            InitializeEventHandlers();
            viewModel = new MainWindowViewModel();
            this.DataContext = viewModel;
        }

        private bool altKeyPressed;
        private readonly MainWindowViewModel viewModel;
        private TaskbarIcon taskbarIcon;
        private volatile bool isPendingRefresh = true;
        /// <summary>
        /// Only true leads to the minimize at load; false and null both leave the window shown.
        /// </summary>
        private bool? dialogResult = false;
        private bool isContentLoaded;
        private bool isSessionEnding;

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            ApplyThemeMode();
            ApplyFontFamily();
            // The event key comes from a string resource, unlike the literal keys below.
            EventHub.RegisterEventHandler<System.Drawing.Size>(Resources2.StringResources.GetString(12550), UpdateWindowSizeAsync);
            EventHub.RegisterEventHandler<MessageBoxEvent>("MessageBox", HandleMessageBox);
            EventHub.RegisterEventHandler<string[]>("OpenPath", paths => viewModel.FileDropped(paths));
            // The configured file name is placed under Background/CustomBG relative to the working
            // directory, so "a.png" becomes Background\CustomBG\a.png.
            ApplyBackgroundImage(Path.Combine("Background", "CustomBG", Zensatec.Configuration.GlobalConfig.Appearance.Config.BackgroundImageFile), Zensatec.Configuration.GlobalConfig.Appearance.Config.BackgroundImageBlur);
            // Hub handlers must return a Task, so synchronous work returns an already completed
            // one.
            EventHub.RegisterEventHandler<object>("APP_THEME_CHANGED", _ => { ApplyThemeMode(); return Task.FromResult(0); });
            // The event payload is used as the path as given, without the CustomBG folder that the
            // load path adds.
            EventHub.RegisterEventHandler<string>("APP_HOME_BACKGROUND_CHANGED", background => { ApplyBackgroundImage(background, GlobalConfig.Appearance.Config.BackgroundImageBlur); return Task.FromResult(0); });
            EventHub.RegisterEventHandler<string>("openBT", SetMainWindowTitle);
            EventHub.RegisterEventHandler<string>("OpenUrl", _ => ShowMainWindow());
            EventHub.RegisterEventHandler<string>("OpenEpisode", _ => MinimizeMainWindow());
            EventHub.RegisterEventHandler<string>("Shutdown", _ => MaximizeMainWindow());
            EventHub.RegisterEventHandler<string>("RestartApp", _ => HideMainWindow());

            // The minimums are only ever raised, never lowered. A current minimum of 4 becomes 12,
            // and 16 stays 16.
            ThreadPool.GetMinThreads(out int workerThreads, out int completionPortThreads);
            ThreadPool.SetMinThreads(Math.Max(workerThreads, 12), Math.Max(completionPortThreads, 12));
            // At 60 the default is left alone. Other values are clamped to 30..160, so 200 gives
            // 160, 20 gives 30 and 144 stays 144. The override applies to every Timeline in the
            // process.
            if (Zensatec.Configuration.GlobalConfig.CommentAppearance.Config.FrameRate != 60)
            {
                Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata
                {
                    DefaultValue = Math.Max(Math.Min(Zensatec.Configuration.GlobalConfig.CommentAppearance.Config.FrameRate, 160), 30)
                });
            }
            SetConstantDisplay(true);

            // The tray icon is defined as a window resource, so it must be looked up rather than
            // created here.
            taskbarIcon = (TaskbarIcon)FindResource("TaskbarIcon");
            taskbarIcon.DoubleClickCommand = new RelayCommand(async _ => await ShowMainWindow());
            var menuItems = taskbarIcon.ContextMenu?.Items.OfType<MenuItem>().ToArray();
            // Menu items are matched by position: the first opens the window and the second
            // force-closes. Reordering them in XAML changes which action each one runs.
            menuItems[0].Click += OnTaskbarIconClick;
            menuItems[1].Click += HandleForceClose;

            EventHub.RegisterEventHandler<ShowBalloonTipEvent>("ShowBalloonTip", ShowBalloonTip);
            // Set by Window_Loaded from the start switch or the StartAsMinized setting.
            if (dialogResult == true)
                _ = MinimizeMainWindow();

            // The class handler sees every button Click routed through this window type, including
            // title bar buttons, and writes the button's name and content to the trace.
            EventManager.RegisterClassHandler(GetType(), ButtonBase.ClickEvent, new RoutedEventHandler(
                (sender1, e1) => {
                    if (e1.OriginalSource is ButtonBase button)
                        Trace.WriteLine(string.Format("标题栏按钮点击: {0} {1}", button.Name, button.Content));
                }));
        }

        /// <summary>
        /// 修正字体渲染问题
        /// </summary>
        private void ApplyFontFamily()
        {
            // A blank setting keeps the current default font.
            if (string.IsNullOrWhiteSpace(GlobalConfig.Appearance.Config.FontFamily))
                return;
            try
            {
                // Constructing the font from an unusable name throws. The warning is logged and
                // the previous default stays.
                var f = new System.Windows.Media.FontFamily(GlobalConfig.Appearance.Config.FontFamily);
                AppearanceManager.Current.DefaultFontFamily = f;
            }
            catch (Exception e)
            {
                Logger.Warning(e, nameof(ApplyFontFamily));
            }
        }

        private void ApplyThemeMode()
        {
            var useLightTheme = true;
            // Mode 0 follows the Windows app theme and 2 forces dark. Any other value, such as 1,
            // keeps light.
            switch (GlobalConfig.Appearance.Config.ThemeMode)
            {
                case 0:
                    try
                    {
                        using var key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize");
                        // A missing key or value counts as "1", which means light. Only an
                        // explicit other value such as "0" selects dark, and a registry error also
                        // falls back to light.
                        var value = key?.GetValue("AppsUseLightTheme")?.ToString() ?? "1";
                        useLightTheme = value == "1";
                    }
                    catch (Exception e)
                    {
                        Logger.Warning(e, nameof(ApplyThemeMode));
                        useLightTheme = true;
                    }
                    break;
                case 2:
                    useLightTheme = false;
                    break;
            }

            if (useLightTheme)
            {
                // The theme command swaps the palette, and PreferredThemeMode records which mode
                // was chosen.
                AppearanceManager.Current.LightThemeCommand.Execute(null);
                AppearanceManager.Current.PreferredThemeMode = ThemeMode.Light;
            }
            else
            {
                AppearanceManager.Current.DarkThemeCommand.Execute(null);
                AppearanceManager.Current.PreferredThemeMode = ThemeMode.Dark;
            }
        }

        private Task HandleMessageBox(MessageBoxEvent a)
        {
            // The closure captures the event object, so the dialog answer written by
            // HandleDialogResult is visible to the caller afterwards.
            Action showpage = () => HandleDialogResult(a);
            // Handlers may be raised off the UI thread, so the box is shown through the
            // dispatcher, which waits for the answer; the caller reads it from MessageBoxResult.
            DispatcherInvoker.InvokeOnUiThread(showpage, DispatcherPriority.Normal);
            Trace.WriteLine(string.Format("MessageBox: {0}", a.MessageBoxResult));
            return Task.FromResult(0);
        }

        private void ApplyBackgroundImage(string background, bool blur)
        {
            // An empty or blank path restores the application's default background.
            if (string.IsNullOrWhiteSpace(background))
            {
                Resources["BackgroundContent"] = Application.Current.Resources["DefaultBackgroundContent"];
                return;
            }

            // Pack URIs skip the file check. A local path that does not exist returns early and
            // leaves the current background in place.
            if (!background.StartsWith("pack://application:,,,/") && !File.Exists(background))
                return;

            // Opacity is 0.4 when blurred and 0.3 otherwise.
            var imageBrush = new ImageBrush()
            {
                Opacity = blur ? 0.4 : 0.3,
                Stretch = Stretch.UniformToFill,
                AlignmentX = AlignmentX.Center,
                AlignmentY = AlignmentY.Center,
                ImageSource = new BitmapImage(new Uri(background, UriKind.RelativeOrAbsolute)),
            };
            BlurEffect blurEffect = null;
            if (blur)
            {
                // A radius of 5 gives a light blur over the whole image.
                blurEffect = new BlurEffect();
                blurEffect.Radius = 5;
            }

            // Replacing the BackgroundContent resource swaps the background for anything that
            // reads that key.
            Resources["BackgroundContent"] = new System.Windows.Shapes.Rectangle
            {
                Margin = new Thickness(0),
                Fill = imageBrush,
                Effect = blurEffect,
            };
        }
    }
}
