/*
 * Collects a channel id, token and optional live source lines, saves them to the connection
 * config, and on confirm asks TvManager for the channel's schedule. An expired channel only
 * produces a message. Otherwise each source line becomes a binding on AppHost, and the shared
 * context points at the channel address. A selected index is then set from the schedule, and the
 * address is loaded before the window closes. The Enter key and the trial button both run the same
 * confirm handler.
 */
using Zensatec.ClientModel;
using Torlatro.EventService.Event;
using Torlatro.EventService;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using Linking;
using Zensatec.Entity.ServiceEntity;
using Torlatro.Log;
using System.Windows.Input;
using Zensatec.Configuration;
using System.Globalization;
using StreamModels;
using ProcessingOptions;
using LiveResolver;
using System.Threading.Tasks;
using LiveChannelBindings;

namespace PeldeRen.Client.AppWindow
{

    public partial class PrivateChannelWindow : InjectedModernWindow
    {
        /// <summary>
        /// These services are filled by the Inject call in the constructor, and Button_Click uses
        /// all three.
        /// </summary>
        [Inject]
        public IContext Context { get; set; }
        [Inject]
        public IFrameHelperManager FrameHelperManager { get; set; }
        [Inject]
        public ITvManager TvManager { get; set; }

        public PrivateChannelWindow()
        {
            // Services are injected first, then the text boxes are refilled with the values saved
            // by the last confirm.
            this.Inject();
            InitializeComponent();
            txtChannelId.Text = GlobalConfig.Connection.Config.LastPrivateChannelId;
            txtToken.Text = GlobalConfig.Connection.Config.LastPrivateToken;
            txtLiveSource.Text = GlobalConfig.Connection.Config.LastPrivateLiveSource;
            txtChannelId.Focus();
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // Inputs are saved before validation, so blank values also overwrite the remembered
            // ones.
            GlobalConfig.Connection.Config.LastPrivateChannelId = txtChannelId.Text;
            GlobalConfig.Connection.Config.LastPrivateToken = txtToken.Text;
            GlobalConfig.Connection.Config.LastPrivateLiveSource = txtLiveSource.Text;
            GlobalConfig.Connection.Save();

            // A blank id or token returns silently, and the progress indicator is never shown.
            if (string.IsNullOrWhiteSpace(txtChannelId.Text) || string.IsNullOrWhiteSpace(txtToken.Text))
            {
                return;
            }
            else
            {
                // The finally block hides progress again after success, expiry or error.
                progress.Visibility = Visibility.Visible;
                try
                {
                    var result = await TvManager.GetChannelInfo(txtChannelId.Text.Trim(), txtToken.Text.Trim());
                    // Times must match the resource format exactly in the current culture. A
                    // mismatch throws, and the outer catch reports it.
                    var beginTime = DateTime.ParseExact(result.StartTime, GetResourceString(49118), System.Globalization.CultureInfo.CurrentCulture, DateTimeStyles.None);
                    var endTime = DateTime.ParseExact(result.EndTime, GetResourceString(49118), System.Globalization.CultureInfo.CurrentCulture, DateTimeStyles.None);
                    // Example: an end time one minute in the past only shows the expired message,
                    // and the window stays open.
                    if (DateTime.Now > endTime)
                    {
                        await newMethod(String.Format(GetResourceString(94928), txtChannelId.Text.Trim(), beginTime, endTime), GetResourceString(94984), MessageBoxButton.OK);
                    }
                    else
                    {
                        // 依次解析每行地址
                        var sources = txtLiveSource.Text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        // The list is replaced rather than appended, so earlier bindings are
                        // dropped. "a\r\n\r\nb" yields two lines, because empty entries are
                        // removed.
                        AppHost.Requiredlist = new List<SourceBinding>();
                        foreach (var liveSource in sources)
                        {
                            // A failing line is logged and skipped, so it neither stops the other
                            // lines nor stops the channel load.
                            try
                            {
                                Logger.Info(GetResourceString(94996) + liveSource);
                                StreamInfo source = await LiveAddressResolver.ResolveAsync(liveSource, false);
                                // Null results, and results whose Source is default, are dropped
                                // without a message.
                                if (source != null && source.Source != default(ProcessOptions))
                                {
                                    AppHost.Requiredlist.Add(new SourceBinding()
                                    {
                                        Source = source.Source,
                                        Label = source.GetLabel(),
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Warning(ex);
                            }
                        }

                        Context.CurrentUri = new Uri(result.Address);
                        Context.CurrentFile = null;
                        // The match uses the trimmed channel id as both title and id, and carries
                        // the token returned by the service.
                        Context.CurrentMatch = new MatchResult()
                        {
                            AnimeTitle = txtChannelId.Text.Trim(),
                            EpisodeTitle = "",
                            EpisodeId = txtChannelId.Text.Trim(),
                            Shift = 0,
                            Type = 99,
                            Token = result.Token,
                        };
                        // Before the start time, index 1 is selected whatever the rank. Afterwards
                        // the rank is used, so rank 3 selects index 3 and also triggers the notice
                        // below.
                        AppHost.SetSelectedIndex(DateTime.Now < beginTime ? 1 : result.Rank);
                        if (DateTime.Now >= beginTime && (result.Rank == 2 || result.Rank == 3))
                        {
                            // The notice joins resource text with the service's current time and
                            // the number 15.
                            await newMethod(String.Concat(new string[] { String.Format(GetResourceString(95286), txtChannelId.Text.Trim(), beginTime, endTime), GetResourceString(95348), result.CurrentTime, GetResourceString(74916), String.Format(GetResourceString(95366), 15), GetResourceString(95516) }), GetResourceString(95544), MessageBoxButton.OK);
                        }
                        // Close runs only after LoadFile finishes. If LoadFile throws, the catch
                        // shows the error and the dialog stays open.
                        await FrameHelperManager.LoadFile(result.Address);
                        Close();

                    }
                    result = null;
                }
                catch (Exception ex)
                {
                    await newMethod(GetResourceString(95564) + ex.Message, GetResourceString(95636), MessageBoxButton.OK);
                    Logger.Warning(ex);
                }
                finally
                {
                    progress.Visibility = Visibility.Collapsed;
                }
            }

        }

        /// <summary>
        /// Awaits the message box event, so callers continue only after Invoke completes.
        /// </summary>
        private async Task newMethod(string v1, string v2, MessageBoxButton v3)
        {
            await new MessageBoxEvent(v1, v2, v3).Invoke(null);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Auto-repeat is ignored, so holding Enter starts one request.
            if (e.IsRepeat) return;
            if (e.Key == Key.Return)
            {
                // Button_Click is async void, so this handler returns without waiting for the
                // request.
                Button_Click(this, e);
            }
        }

        private async void TryBigScreenButton_Click(object sender, RoutedEventArgs e)
        {
            // The trial button fills id and token with fixed resource values and then confirms,
            // which also saves those values as the last used.
            await new MessageBoxEvent(String.Format(GetResourceString(95648), 15) + GetResourceString(95782), GetResourceString(95846), MessageBoxButton.OK).Invoke(null);
            txtChannelId.Text = GetResourceString(95858);
            txtToken.Text = GetResourceString(95874);
            Button_Click(sender, e);
        }

        private void ManualButton_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start passes the resource string to the shell to open.
            Process.Start(GetResourceString(55864));
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // Works like ManualButton_Click but uses a different resource id.
            Process.Start(GetResourceString(55942));
        }

        /// <summary>
        /// Messages, the date format, the trial values and the opened links all come from this
        /// lookup, cast to string.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return (string)Resources2.StringResources.uAdqZpf9GZ4(id);
        }
    }

}
