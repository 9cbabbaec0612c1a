/*
 * Builds the list of timed notification items shown over a video when it starts playing, and then
 * drives their appearance and disappearance. LoadCommentsAsync picks items from the injected
 * context, configuration and managers, with one set of checks for local files and another for any
 * other load type. Each item carries a start delay in milliseconds and, for some, a confirm or
 * cancel action that opens a dialog or enqueues an event on EventHub. ScheduleItemActions takes
 * the returned collection and shows and hides each item on the UI thread. The two private dialog
 * methods are the confirm actions and change the current match or the loaded comment items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using App.Notifications;
using App.UiDispatch;
using Zensatec.ClientModel.Cache;
using Zensatec.Entity.ServiceEntity;
using FirstFloor.ModernUI;
using PeldeRen.Client.AppWindow;
using PeldeRen.Client.AppWindow.ThirdParty;
using PeldeRen.Client.Player;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using LiveChannelBindings;
using StringResources = Resources2.StringResources;

namespace CommentInjection
{
    /// <summary>
    /// 视频播放时显示的提示项
    /// </summary>
    internal class CommentLoader : GeneralInjected
    {
        #region 注入对象

        /// <summary>
        /// Supplied through the Inject attribute; every method below reads these without null
        /// checks, so they must be set before any call.
        /// </summary>
        [Inject]
        public Zensatec.ClientModel.IContext Context { get; set; }

        [Inject]
        public Zensatec.ClientModel.IFrameHelperManager FrameHelperManager { get; set; }

        [Inject]
        public Zensatec.ClientModel.IRecentPlayManager RecentPlayManager { get; set; }

        [Inject]
        public Zensatec.ClientModel.ILibraryManager LibraryManager { get; set; }
        #endregion

        /// <summary>
        /// Returns true when the file already has enough comment items, judged either by a plain
        /// count or by items per minute of video; the caller offers the third-party item only when
        /// this is false.
        /// </summary>
        private async Task<bool> checkSaveCurrentVideoProgress(int currentCount, int configCount)
        {
            // A count above the configured number passes at once, with no duration lookup.
            if (currentCount > configCount) return true;
            long totalCount = Context.PlayerKernel.VideoDuration;
            // The player may not report a duration yet at load time, so the library record for the
            // same file hash is used instead; it holds seconds, turned here into milliseconds.
            if (totalCount <= 0)
            {
                var videoData = await LibraryManager.FindVideoFileByHash(Context.CurrentFile.Hash);
                if (videoData != null)
                {
                    totalCount = (videoData.Duration ?? 0) * 1000L;
                }
            }
            // With no usable duration the density cannot be computed, so the file counts as
            // under-filled.
            if (totalCount <= 0) return false;
            // Items per minute of video compared with configCount / 1440. Example: 40 items over
            // 1,200,000 ms gives 40 * 60000 / 1200000 = 2.0; with configCount 3000 the bar is
            // about 2.083, so the result is false.
            return currentCount * 60000.0 / totalCount >= configCount / (24.0 * 60.0);
        }

        /// <summary>
        /// 生成播放时显示的提示项
        /// </summary>
        public async Task<ObservableCollection<NotificationItem>> LoadCommentsAsync()
        {
            var commentList = new List<NotificationItem>();
            // Local files get match, third-party, resume and optimize items; every other load type
            // only gets informational items with no actions.
            if (Context.GetLoadType() == Zensatec.ClientModel.LoadType.File)
            {
                // The match item appears only for these two match types and only while the match
                // service is enabled in configuration.
                if ((Context.MatchType == Zensatec.ClientModel.MatchType.MatchDirectly || Context.MatchType == Zensatec.ClientModel.MatchType.Normal)
                    && Zensatec.Configuration.GlobalConfig.Connection.Config.EnableMatchService)
                {
                    string subTitle = string.Empty;
                    string buttonText = string.Empty;
                    var matchType = Context.MatchType;
                    if (matchType == Zensatec.ClientModel.MatchType.MatchDirectly)
                    {
                        subTitle = StringResources.GetLocalizedString(70552) + Context.CurrentMatch.AnimeTitle +
                            StringResources.GetLocalizedString(46966) + Context.CurrentMatch.EpisodeTitle;
                        buttonText = StringResources.GetLocalizedString(70566);
                    }
                    else if (matchType == Zensatec.ClientModel.MatchType.Normal)
                    {
                        subTitle = StringResources.GetLocalizedString(70578);
                        buttonText = StringResources.GetLocalizedString(70606);
                    }
                    // Starts hidden; ScheduleItemActions makes it visible after its 1000 ms delay.
                    var matchItem = new NotificationItem
                    {
                        StartTime = 1000,
                        ButtonText = buttonText,
                        Content = subTitle,
                        IsVisible = false
                    };
                    // Confirming lets the user choose another match, which reloads the file.
                    matchItem.SetConfirmAction(OpenEditDmWindowAsync);
                    commentList.Add(matchItem);
                }

                // The number of comment items already loaded, used both as the density input and
                // in the item text.
                var thresholdCount = Context.VisualItemCollection.VisualDmItems.Count;
                // Offered only when the file is under-filled and some network interface is up,
                // since adding third-party data needs a connection.
                if (!await checkSaveCurrentVideoProgress(thresholdCount, Zensatec.Configuration.GlobalConfig.Connection.Config.AcplayCommentThresholdCount)
                    && NetworkInterface.GetIsNetworkAvailable())
                {
                    var thirdPartyItem = new NotificationItem
                    {
                        StartTime = 1800,
                        Content = thresholdCount == 0
                            ? StringResources.GetLocalizedString(70668)
                            : StringResources.GetLocalizedString(70618) + thresholdCount.ToString() + StringResources.GetLocalizedString(70630),
                        ButtonText = StringResources.GetLocalizedString(70714)
                    };
                    thirdPartyItem.SetConfirmAction(OpenThirdPartyWindow);
                    commentList.Add(thirdPartyItem);
                }

                // Exit time is in seconds, as TimeSpan.FromSeconds below shows.
                var lastExitTime = await RecentPlayManager.GetExitTimeOfFile(Context.CurrentFile);
                // A saved position within one second of zero is treated as nothing to resume.
                if (Math.Abs(lastExitTime) > 1f)
                {
                    var resumeItem = new NotificationItem
                    {
                        StartTime = 1500,
                        ButtonText = StringResources.GetLocalizedString(70726),
                        Content = string.Format(StringResources.GetLocalizedString(70734), TimeSpan.FromSeconds(lastExitTime))
                    };
                    resumeItem.SetConfirmAction(async () =>
                    {
                        // Sends the saved position as the event payload; CloseAfterClick then
                        // removes the prompt after the click.
                        await EventHub.Enqueue<float>(StringResources.GetLocalizedString(21030), lastExitTime, null);
                    });
                    resumeItem.CloseAfterClick = true;
                    commentList.Add(resumeItem);
                }

                if (Zensatec.Configuration.GlobalConfig.Video.Config.EnableGraphicOptimize)
                {
                    var optimizeItem = new NotificationItem
                    {
                        StartTime = 1500,
                        Content = StringResources.GetLocalizedString(70778)
                    };
                    // This item acts on cancel rather than confirm, enqueuing a true value on its
                    // event.
                    optimizeItem.SetCancelAction(async () =>
                    {
                        await EventHub.Enqueue<bool>(StringResources.GetLocalizedString(20110), true, null);
                    });
                    commentList.Add(optimizeItem);
                }
            }
            else
            {
                // Names the matched anime and episode only when a non-empty match exists.
                var matchinfo = Context.CurrentMatch;
                if (matchinfo != null && !matchinfo.IsEmptyMatch())
                {
                    commentList.Add(new NotificationItem
                    {
                        StartTime = 1000,
                        Content = string.Concat(new string[]
                        {
                            StringResources.GetLocalizedString(70796),
                            Context.CurrentMatch.AnimeTitle,
                            StringResources.GetLocalizedString(27776),
                            Context.CurrentMatch.EpisodeTitle,
                            StringResources.GetLocalizedString(70810)
                        })
                    });
                }

                if (Context.CurrentUri.IsBigScreenUri())
                {
                    commentList.Add(new NotificationItem
                    {
                        StartTime = 1000,
                        Content = StringResources.GetLocalizedString(70816)
                    });
                }

                // Reports how many source bindings exist; an empty or null list adds nothing.
                if (AppHost.GetSourceBindings() != null && AppHost.GetSourceBindings().Any())
                {
                    commentList.Add(new NotificationItem
                    {
                        StartTime = 1000,
                        Content = string.Format(StringResources.GetLocalizedString(70844), AppHost.GetSourceBindings().Count)
                    });
                }

                // Shown when the configured additional comment file exists on disk.
                if (System.IO.File.Exists(Zensatec.Configuration.GlobalConfig.CommentAppearance.Config.AdditionCommentFile))
                {
                    commentList.Add(new NotificationItem
                    {
                        StartTime = 1000,
                        Content = StringResources.GetLocalizedString(70876)
                    });
                }
            }
            // OrderBy is stable, so items with equal StartTime keep the order they were added in,
            // such as resume before optimize at 1500 ms.
            return new ObservableCollection<NotificationItem>(commentList.OrderBy(vm => vm.StartTime));
        }

        /// <summary>
        /// 按各提示项的时间显示并隐藏
        /// </summary>
        public void ScheduleItemActions(IEnumerable<NotificationItem> items)
        {
            foreach (var item in items)
            {
                // Each item runs on its own thread-pool task, so every StartTime counts from this
                // call, not from the previous item; a 1000 ms and a 1500 ms item appear 500 ms
                // apart.
                Task.Run(() =>
                {
                    // Thread.Sleep holds a thread-pool thread for the whole delay and display time
                    // of the item.
                    Thread.Sleep(item.StartTime);
                    // Visibility and the show action must change on the UI thread because the
                    // items are bound to the view.
                    DispatcherInvoker.InvokeOnUiThread(new Action(() =>
                    {
                        var showAction = item.GetShowAction();
                        if (showAction != null)
                        {
                            showAction();
                        }
                        item.IsVisible = true;
                    }), DispatcherPriority.Normal);
                    // The item stays visible for its Duration in milliseconds, then is hidden from
                    // the UI thread.
                    Thread.Sleep(item.Duration);
                    DispatcherInvoker.InvokeOnUiThread(new Action(() =>
                    {
                        item.IsVisible = false;
                    }), DispatcherPriority.Normal);
                });
            }
        }

        /// <summary>
        /// 打开匹配选择窗口
        /// </summary>
        private async void OpenEditDmWindowAsync()
        {
            var viewModel = new ChooseMatchWindowViewModel(null, Context.CurrentFile, false);
            // The dialog is modal, so Result is read only after the user closes it; a null Result
            // leaves the match and the playback unchanged.
            new ChooseMatchWindow(viewModel).ShowDialogEx();
            if (viewModel.Result != null)
            {
                Context.CurrentMatch = viewModel.Result;
                // The match is set first so that reloading the same file path picks up the new
                // match.
                await new LoadEvent(new[] { Context.CurrentFile.FilePath }).Invoke(null);
            }
        }

        /// <summary>
        /// 打开第三方平台数据添加窗口
        /// </summary>
        private async void OpenThirdPartyWindow()
        {
            // Playback is paused while the modal window is open.
            await EventHub.Enqueue<PlayerControlEvent>(StringResources.GetLocalizedString(13260), PlayerControlEvent.Pause, null);
            var viewModel = new ThirdPartyWindowViewModel(Context.CurrentMatch, Context.CurrentFile.FilePath);
            new ThirdPartyWindow(viewModel).ShowDialogEx();
            // ShowDialogEx blocks until the window closes, so Result is final here; it is null when
            // the window closed without confirming.
            if (viewModel.Result != null)
                Context.VisualItemCollection.AddDmItems(viewModel.Result);
            // Playback resumes whether or not items were added.
            await EventHub.Enqueue<PlayerControlEvent>(StringResources.GetLocalizedString(13260), PlayerControlEvent.Play, null);
        }
    }
}
