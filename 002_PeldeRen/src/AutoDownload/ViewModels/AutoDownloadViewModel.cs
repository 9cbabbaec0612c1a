/*
 * Presents the automatic download rules stored in GlobalConfig.Connection.Config.AutoDownloadRules
 * as an observable list of AutoDownloadRuleViewModel wrappers, created by explicit casts in both
 * directions. Add, edit, delete and run-once go through the injected AutoDownloadManager.
 * Enabling, resetting and reordering write the config list directly and save it. The view list is
 * rebuilt from config when a full sync finishes and grows through the manager's RuleAdded event.
 * Selecting a rule loads a filtered preview, with previewRuleId making sure only the newest
 * selection's results are shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using App.UiDispatch;
using AutoDownloadViews;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using FirstFloor.ModernUI;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using FirstFloor.ModernUI.Presentation;
using RuleConversion;

namespace AutoDownload.ViewModels
{
    internal class AutoDownloadViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Edit, delete and run-once can only execute while a rule is selected; add and the move
        /// commands can always execute because they take their target from the command parameter.
        /// </summary>
        public AutoDownloadViewModel()
        {
            DeleteCommand = new RelayCommand(Delete, ctx => SelectedDownloadRuleViewItem != null);
            EditCommand = new RelayCommand(Edit, ctx => SelectedDownloadRuleViewItem != null);
            AddCommand = new RelayCommand(Add, null);
            RunOnceCommand = new RelayCommand(RunOnce, ctx => SelectedDownloadRuleViewItem != null);
            SetMoveUpCommand(new RelayCommand(MoveUp, null));
            SetMoveDownCommand(new RelayCommand(MoveDown, null));
            // The rules list is made non-null here, so the later Select, Find, FindIndex and
            // Contains calls on it have a list to work on even when the config has no rules yet.
            GlobalConfig.Connection.Config.AutoDownloadRules =
                GlobalConfig.Connection.Config.AutoDownloadRules ?? new List<AutoDownloadRule>(0);
            enablePreview = GlobalConfig.Appearance.Config.EnableAutoDownloadPagePreview;
            IsSynchronizing = AutoDownloadManager.IsSynchronizing;
            // Both handlers are attached before LoadDownloadRules runs.
            AutoDownloadManager.SyncStateChanged += OnSyncStateChanged;
            AutoDownloadManager.RuleAdded += OnRuleAdded;
            LoadDownloadRules();
        }

        /// <summary>
        /// Add relies on this handler to put new rules in the view list, because Add itself only
        /// calls AddRule on the manager; UpdateLimitStatus then moves the last-item flag to the new
        /// entry.
        /// </summary>
        private void OnRuleAdded(object sender, AutoDownloadRuleAddedEventArgs e)
        {
            DownloadRules.Add((AutoDownloadRuleViewModel) e.AutoDownloadRule);
            UpdateLimitStatus();
        }

        /// <summary>
        /// The work is marshalled onto the UI thread because it sets a bound property and replaces
        /// DownloadRules. The list is reloaded only when a full sync finishes, not on every state
        /// change.
        /// </summary>
        private void OnSyncStateChanged(object sender, SyncStateChangedEventArgs e)
        {
            DispatcherInvoker.InvokeOnUiThread(new Action(() =>
            {
                IsSynchronizing = e.IsSynchronizing;
                if (!e.IsSynchronizing && e.IsFullSync)
                {
                    LoadDownloadRules();
                }
            }), DispatcherPriority.Normal);
        }

        #region Injection

        [Inject]
        public IAutoDownloadManager AutoDownloadManager { get; set; }

        #endregion

        #region Commands

        public ICommand AddCommand { get; set; }

        public ICommand EditCommand { get; set; }

        public ICommand DeleteCommand { get; set; }
        public ICommand RunOnceCommand { get; set; }

        public ICommand GetMoveUpCommand()
        {
            return moveUpCommand;
        }

        public void SetMoveUpCommand(ICommand value)
        {
            moveUpCommand = value;
        }

        public ICommand GetMoveDownCommand()
        {
            return moveDownCommand;
        }

        public void SetMoveDownCommand(ICommand value)
        {
            moveDownCommand = value;
        }

        #endregion

        #region Binding properties

        public bool IsSynchronizing
        {
            get { return isSynchronizing; }
            set
            {
                isSynchronizing = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The setter recomputes the first/last flags on the new collection before raising the
        /// change, so the view never binds to rows with stale flags.
        /// </summary>
        public ObservableCollection<AutoDownloadRuleViewModel> DownloadRules
        {
            get { return downloadRules; }
            set
            {
                downloadRules = value;
                UpdateLimitStatus();
                OnPropertyChanged(nameof(DownloadRules));
            }
        }

        /// <summary>
        /// Every assignment starts a preview refresh, including the reselection done by MoveUp and
        /// MoveDown and a null assignment, which clears the preview.
        /// </summary>
        public AutoDownloadRuleViewModel SelectedDownloadRuleViewItem
        {
            get { return (AutoDownloadRuleViewModel) selectedDownloadRuleViewItem; }
            set
            {
                selectedDownloadRuleViewItem = value;
                OnPropertyChanged();
                RefreshPreview((AutoDownloadRuleViewModel) selectedDownloadRuleViewItem);
            }
        }

        /// <summary>
        /// The toggle is written to the appearance config and saved right away. Turning it on does
        /// not reload the preview until the selection changes again.
        /// </summary>
        public bool EnablePreview
        {
            get { return enablePreview; }
            set
            {
                enablePreview = value;
                OnPropertyChanged();
                GlobalConfig.Appearance.Config.EnableAutoDownloadPagePreview = enablePreview;
                GlobalConfig.Appearance.Save();
            }
        }

        public bool IsRefreshingPreview
        {
            get { return isRefreshingPreview; }
            set
            {
                isRefreshingPreview = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<ResourceInfo> PreviewCollection
        {
            get { return previewCollection; }
            set
            {
                previewCollection = value;
                OnPropertyChanged(nameof(PreviewCollection));
            }
        }

        #endregion


        /// <summary>
        /// The collection is rebuilt in config order, which MoveUp and MoveDown depend on when they
        /// reuse a config index as a view index.
        /// </summary>
        public void LoadDownloadRules()
        {
            var rules = GlobalConfig.Connection.Config.AutoDownloadRules;
            DownloadRules =
                new ObservableCollection<AutoDownloadRuleViewModel>(rules.Select(c => (AutoDownloadRuleViewModel) c));
        }

        /// <summary>
        /// A rule passed as the command parameter takes priority over the current selection. The
        /// row leaves the view list before DeleteRule is awaited.
        /// </summary>
        private async void Delete(object obj)
        {
            var rule = obj as AutoDownloadRuleViewModel ?? SelectedDownloadRuleViewItem;
            var dialogResult = new MessageBoxEvent(rule.Description + "μà╝σόΕΦ♩ùΓÇ£Θƒ│Γ▓╛τòîΘó₧Ηę╕ΓÇ¥Γ┐åΓ║éΟ╝îΞ½╕σ╣╣Γ╢Åσôè∩╝¡╓▓σ╣éΘÜÖσ╜àΓ╢Åσαª?",
                "μáòμõ║Θ╗èτܕΘæ╘Ωì½Ω▒å?", MessageBoxButton.YesNo);
            await dialogResult.Invoke();
            if (dialogResult.MessageBoxResult == MessageBoxResult.Yes)
            {
                DownloadRules.Remove(rule);
                UpdateLimitStatus();
                await AutoDownloadManager.DeleteRule(rule.Id);
            }
        }

        /// <summary>
        /// Each row's flags are cleared first, then set on the first and last rows. With one rule
        /// that row gets both flags; with none, nothing is set.
        /// </summary>
        private void UpdateLimitStatus()
        {
            foreach (var rule in DownloadRules)
            {
                rule.IsFirstItem = false;
                rule.IsLastItem = false;
            }

            var first = DownloadRules.FirstOrDefault();
            if (first != null)
                first.IsFirstItem = true;
            var last = DownloadRules.LastOrDefault();
            if (last != null)
                last.IsLastItem = true;
        }

        /// <summary>
        /// ShowDialogEx returns a nullable bool, so only an explicit true sends the item to
        /// UpdateRule. A false or null result skips the manager call.
        /// </summary>
        private async void Edit(object a)
        {
            var item = a as AutoDownloadRuleViewModel ?? SelectedDownloadRuleViewItem;
            var result = new AutoDownloadRuleWindow(item).ShowDialogEx();
            if (result == true)
            {
                var rule = (AutoDownloadRule) item;
                await AutoDownloadManager.UpdateRule(rule);
            }
        }

        /// <summary>
        /// A new rule gets a fresh GUID as its Id and starts enabled, auto-started, with MaxCount
        /// 15 and the newer duplicate preferred.
        /// </summary>
        private async void Add(object a)
        {
            var item = new AutoDownloadRuleViewModel
            {
                Id = Guid.NewGuid().ToString()
            };
            item.IsEnabled = true;
            item.AutoStart = true;
            item.MaxCount = 15;
            item.ChooseNewerIfDuplicate = true;
            var editWindow = new AutoDownloadRuleWindow(item);
            if (editWindow.ShowDialogEx() == true)
            {
                var rule = (AutoDownloadRule) item;
                // The candidate is checked against the saved rules with AutoDownloadRuleComparer.
                // A match shows a message and returns before AddRule, so nothing is added.
                if (GlobalConfig.Connection.Config.AutoDownloadRules.Contains(rule,
                    AutoDownloadRule.AutoDownloadRuleComparer))
                {
                    var msg = new MessageBoxEvent("Θæ║βéú╬╡Ύ╣ΓΓùÆΞ╜╡Γ║ÅΞ¼î♫æπΩæàΘÜÖ?", "tip", MessageBoxButton.OK);
                    await msg.Invoke();
                    return;
                }

                await AutoDownloadManager.AddRule(rule);
            }
        }

        /// <summary>
        /// The config entry with the same Id is the one that runs; if none is found the method
        /// returns without any message.
        /// </summary>
        private async void RunOnce(object a)
        {
            var item = a as AutoDownloadRuleViewModel ?? SelectedDownloadRuleViewItem;
            var rule = GlobalConfig.Connection.Config.AutoDownloadRules.Find(r => r.Id == item.Id);
            if (rule == null)
                return;
            if (string.IsNullOrWhiteSpace(rule.Folder))
            {
                await new MessageBoxEvent("θæ║βéú╬╡Ύ╣Θí½βÇï╧üΘæá┬áq₧òΦΣ░Ω½îΦåÖψ║ëΘôáΩÿêΦæ╜Ω╗î░æ╡βµïלΘÜÖ?", "tip",
                    MessageBoxButton.OK).Invoke();
                return;
            }

            try
            {
                await new ShowBalloonTipEvent("tip", "Running rule " + rule.Description + "...", 1).Invoke();
                // ParseOneRule yields a pair whose Key and Value are handed to DownloadRule, which
                // returns the number of items queued. A zero count still gets its own balloon.
                var parsed = await AutoDownloadManager.ParseOneRule(rule, true);
                var count = await AutoDownloadManager.DownloadRule(parsed.Key, parsed.Value);
                if (count > 0)
                    await new ShowBalloonTipEvent("tip",
                        $"μ╜╢Θæ╕τòîΘºÉΦ╕╡οåΦΣ░Ω½îΦåÖψ║à{rule.Description}: {count}", 1).Invoke();
                else
                    await new ShowBalloonTipEvent("tip",
                        "μ╜╢Θæ╕τòîΘºÉΦ╕╡οåΦΣ░Ω½îΦåÖψ║à" + rule.Description + ": 0", 1).Invoke();
                // The new LastDownloadTime is read from the config rule and copied onto the view
                // item so the row shows it.
                item.LastDownloadTime = rule.LastDownloadTime;
            }
            catch (Exception e)
            {
                Logger.Warning(e, "AutoDownloadViewModel");
                await new ShowBalloonTipEvent("tip",
                    $"μ╜╢Θæ╕τòîΘºÉΦ╕╡οåΦΣ░Ω½îΦåÖψ║à{rule.Description}: Θæ╛Ψéלσ╜╜φ£âβ║åμ╝Åθ£¥γí╖∩╝ìυÖåμ╗àΓÇí?", 1).Invoke();
            }
        }

        /// <summary>
        /// A blank folder blocks both enabling and disabling. The message box is shown without
        /// awaiting it, and the method returns at once.
        /// </summary>
        public void SetRuleEnabled(AutoDownloadRuleViewModel item, bool enabled)
        {
            if (item == null)
                return;
            if (string.IsNullOrWhiteSpace(item.Folder))
            {
                new MessageBoxEvent("Please choose a download folder for this rule first.", "tip",
                    MessageBoxButton.OK).Invoke();
                return;
            }

            item.IsEnabled = enabled;
            // The view item and the config entry with the same Id are both updated before the
            // connection config is saved.
            GlobalConfig.Connection.Config.AutoDownloadRules.Find(r => r.Id == item.Id).IsEnabled = enabled;
            GlobalConfig.Connection.Save();
        }

        public void ResetLastDownloadTime(AutoDownloadRuleViewModel item)
        {
            if (item == null)
                return;
            // DateTime.MinValue is written to both the row and its config entry.
            item.LastDownloadTime = DateTime.MinValue;
            GlobalConfig.Connection.Config.AutoDownloadRules.Find(r => r.Id == item.Id).LastDownloadTime =
                DateTime.MinValue;
            GlobalConfig.Connection.Save();
        }

        /// <summary>
        /// The rule moves in the config list first, which is saved, and then in the view list at
        /// the same index. For example, with three rules the one at index 1 swaps with index 2,
        /// while index 2 fails the check 2 &gt; 1 and stays put.
        /// </summary>
        private void MoveDown(object a)
        {
            var rule = (AutoDownloadRuleViewModel) a;
            var rules = GlobalConfig.Connection.Config.AutoDownloadRules;
            var index = rules.FindIndex(r => r.Id == rule.Id);
            if (index > rules.Count - 2)
                return;
            var current = rules[index];
            var next = rules[index + 1];
            rules[index + 1] = current;
            rules[index] = next;
            GlobalConfig.Connection.Save();
            DownloadRules.RemoveAt(index);
            DownloadRules.Insert(index + 1, rule);
            // Reselecting the moved row keeps it highlighted after the remove and insert.
            SelectedDownloadRuleViewItem = rule;
            UpdateLimitStatus();
        }

        /// <summary>
        /// FindIndex gives -1 when no Id matches, so the check index &lt; 1 stops both the top row
        /// and an unknown rule. Index 2, for example, swaps with index 1.
        /// </summary>
        private void MoveUp(object a)
        {
            var rule = (AutoDownloadRuleViewModel) a;
            var rules = GlobalConfig.Connection.Config.AutoDownloadRules;
            var index = rules.FindIndex(r => r.Id == rule.Id);
            if (index < 1)
                return;
            var current = rules[index];
            var previous = rules[index - 1];
            rules[index - 1] = current;
            rules[index] = previous;
            GlobalConfig.Connection.Save();
            DownloadRules.RemoveAt(index);
            DownloadRules.Insert(index - 1, rule);
            SelectedDownloadRuleViewItem = rule;
            UpdateLimitStatus();
        }

        /// <summary>
        /// Several refreshes can overlap because each selection change starts one. The id written
        /// before the await marks the latest request. Results and the busy flag from an older
        /// request are dropped once a newer id has replaced it.
        /// </summary>
        private async void RefreshPreview(AutoDownloadRuleViewModel rule)
        {
            if (rule == null || !EnablePreview)
            {
                PreviewCollection?.Clear();
                return;
            }

            Volatile.Write(ref previewRuleId, rule.Id);
            IsRefreshingPreview = true;

            try
            {
                try
                {
                    var list = await AutoDownloadManager.PreviewResults(rule.Keyword, rule.SubgroupId, rule.TypeId);
                    // The preview uses the rule's own duplicate and size settings, so it reflects
                    // what the rule would select.
                    var results = AutoDownloadManager.FilterResources(list.Resources, rule.ChooseNewerIfDuplicate,
                        rule.LimitFileSize, false);
                    if (Volatile.Read(ref previewRuleId) == rule.Id)
                        PreviewCollection =
                            new ObservableCollection<ResourceInfo>(results);
                }
                catch (Exception e)
                {
                    Logger.Warning(e, "Θæ╜όíúΘú║ΞÅ░Θ╝èΘÄ╢ΌëóΩöΦ³ëΞ«┤Ω¥¬σûïσÜóΦÅ╣Θá¥");
                }
            }
            finally
            {
                // Only the request that still owns previewRuleId clears the busy flag, so an older
                // request finishing late does not hide the indicator of a newer one.
                if (Volatile.Read(ref previewRuleId) == rule.Id)
                    IsRefreshingPreview = false;
            }
        }

        private bool isSynchronizing;
        private ObservableCollection<AutoDownloadRuleViewModel> downloadRules;
        private ICommand moveUpCommand;
        private ICommand moveDownCommand;
        private bool enablePreview;
        /// <summary>
        /// This field holds the Id of the rule whose preview was last requested. RefreshPreview
        /// accesses it through Volatile.
        /// </summary>
        private string previewRuleId;
        private bool isRefreshingPreview;
        private ObservableCollection<ResourceInfo> previewCollection;
        private object selectedDownloadRuleViewItem;
    }
}
