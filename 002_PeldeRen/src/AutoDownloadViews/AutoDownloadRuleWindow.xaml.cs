/*
 * Edits one auto-download rule in a dialog and shows a live preview of the resources the rule
 * would match. The keyword chips are joined with ':' and sent to AutoDownloadManager. The results
 * are then cached and narrowed locally by the subgroup and type combo boxes, whose int.MinValue
 * entry means no filter. Each preview run takes a request number so that a slower, older run
 * cannot overwrite newer results. On save, every input is checked before anything is written into
 * the view model passed in, and the dialog closes with DialogResult true only in that case.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torlatro.Injection;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection.ModernUI;
using Newtonsoft.Json;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using Torlatro.Log;
using RuleConversion;

namespace AutoDownloadViews
{
    /// <summary>
    /// AutoDownloadRuleWindow.xaml 的交互逻辑
    /// </summary>
    internal partial class AutoDownloadRuleWindow : InjectedModernWindow
    {
        [Inject]
        public IAutoDownloadManager AutoDownloadManager { get; set; }

        /// <summary>
        /// Colon-joined keywords, e.g. chips "a" and "b" give "a:b"; no chips give an empty string,
        /// which OnSaveClick rejects.
        /// </summary>
        public string JoinKeywords()
        {
            return string.Join(":", keywords);
        }

        /// <summary>
        /// The caller's view model, read by the constructor and UpdatePreview and written only by
        /// OnSaveClick after every check passes.
        /// </summary>
        private readonly AutoDownloadRuleViewModel rule;

        private ObservableCollection<string> keywords;

        /// <summary>
        /// Full result of the last completed keyword preview; FilterResult narrows this list
        /// without another server call.
        /// </summary>
        List<ResourceInfo> cachedResourceList;

        /// <summary>
        /// Bound to PreviewListBox, so clearing and refilling it updates the list on screen.
        /// </summary>
        ObservableCollection<ResourceInfo> previewResults;

        /// <summary>
        /// Raised on each UpdatePreview call; a run whose captured number no longer matches has
        /// been superseded.
        /// </summary>
        private int previewRequestId;

        public AutoDownloadRuleWindow(AutoDownloadRuleViewModel config)
        {
            this.keywords = new ObservableCollection<string>();
            this.cachedResourceList = new List<ResourceInfo>();
            this.previewResults = new ObservableCollection<ResourceInfo>();
            rule = config;
            InitializeComponent();
            // With no folder on the rule, the global download save directory is shown instead.
            FolderTextBox.Text = config.Folder ?? GlobalConfig.Connection.Config.DownloadSaveDirectory;
            EnableRuleCheckBox.IsChecked = config.IsEnabled;
            AutoStartCheckBox.IsChecked = config.AutoStart;
            MaxCountTextBox.Text = config.MaxCount.ToString();
            DescriptionTextBox.Text = config.Description;
            this.PreviewListBox.ItemsSource = this.previewResults;
            StartTimeTextBox.Text = config.StartTime?.ToString() ?? string.Empty;
            SetStartTimeCheckBox.IsChecked = config.StartTime.HasValue;
            ChooseNewerWhenDuplicateCheckBox.IsChecked = config.ChooseNewerIfDuplicate;
            LimitFileSizeCheckBox.IsChecked = config.LimitFileSize > 0;
            // An unset limit (zero or less) leaves the box unchecked but pre-fills 200, so ticking
            // it gives a ready value.
            LimitFileSizeTextBox.Text = config.LimitFileSize > 0 ? config.LimitFileSize.ToString() : "200";
        }

        /// <summary>
        /// Zero means no limit: the box is unchecked, the text is not an int, or it is 0 or
        /// negative; e.g. "abc" or "-5" give 0, and "300" gives 300.
        /// </summary>
        private int LimitFileSize
        {
            get
            {
                int result;
                if (this.LimitFileSizeCheckBox.IsChecked != true)
                {
                    return 0;
                }
                if (int.TryParse(this.LimitFileSizeTextBox.Text, out result))
                {
                    if (result > 0)
                    {
                        return result;
                    }
                    return 0;
                }
                return 0;
            }
        }

        /// <summary>
        /// With keywords, it fetches matches from the server and builds the combo box lists from
        /// them; without keywords, it loads the full subgroup and type lists and empties the
        /// preview.
        /// </summary>
        private async Task UpdatePreview()
        {
            ++previewRequestId;
            // Example: two quick edits start runs 1 and 2; when run 1 finishes, previewRequestId
            // is 2, so run 1 returns without touching the lists.
            int currentTask = previewRequestId;
            LoadingGrid.Visibility = Visibility.Visible;
            try
            {
                if (keywords.Count != 0)
                {
                    var resourceResults = await AutoDownloadManager.PreviewResults(JoinKeywords(), null, null);
                    var currentList = AutoDownloadManager.FilterResources(resourceResults.Resources, ChooseNewerWhenDuplicateCheckBox.IsChecked == true, LimitFileSize, false);
                    // Distinct by Id, so the first resource seen supplies each subgroup's name.
                    var subgroups = currentList
                        .Select(ri => new SubgroupInfo { Id = ri.SubgroupId, Name = ri.SubgroupName })
                        .Distinct(SubgroupInfo.IdComparer).ToList();
                    // The int.MinValue entry at the top is the "all" choice that FilterResult and
                    // OnSaveClick treat as no filter.
                    subgroups.Insert(0, new SubgroupInfo { Id = int.MinValue, Name = "所有" });
                    var types = currentList
                        .Select(ri => new TypeInfo { Id = ri.TypeId, Name = ri.TypeName })
                        .Distinct(TypeInfo.IdComparer)
                        .ToList();
                    types.Insert(0, new TypeInfo { Id = int.MinValue, Name = "所有" });
                    // Checked after the awaits and list building, just before any shared state or
                    // control is changed.
                    if (currentTask != previewRequestId)
                    {
                        return;
                    }
                    // The cache is refilled before the combo boxes change, so any SelectionChanged
                    // raised below runs FilterResult over the new results.
                    cachedResourceList.Clear();
                    previewResults.Clear();
                    cachedResourceList.AddRange(currentList);
                    foreach (var item in currentList)
                    {
                        previewResults.Add(item);
                    }
                    SubgroupComboBox.ItemsSource = subgroups;
                    // A rule without a saved subgroup selects the int.MinValue entry.
                    SubgroupComboBox.SelectedValue = rule.SubgroupId ?? int.MinValue;
                    TypeComboBox.ItemsSource = types;
                    TypeComboBox.SelectedValue = rule.TypeId ?? int.MinValue;
                }
                else
                {
                    // The two requests run at the same time; if either fails, t.Result throws
                    // inside its continuation, WhenAll rethrows, and the catch below logs it.
                    var httpClient = PeldeRen.ClientLibrary.Tool.HttpClientFactory.Default.GetHttpClient();
                    var subgroupInfoTask = httpClient.GetStringAsync("/api/v2/subgroup").ContinueWith(t =>
                    {
                        return (JsonConvert.DeserializeObject<SubgroupList>(t.Result).Subgroups ?? new SubgroupInfo[0]).ToList();
                    });
                    var typeInfoTask = httpClient.GetStringAsync("/api/v2/type").ContinueWith(t =>
                    {
                        return (JsonConvert.DeserializeObject<TypeList>(t.Result).Types ?? new TypeInfo[0]).ToList();
                    });
                    await Task.WhenAll(subgroupInfoTask, typeInfoTask);
                    if (currentTask != previewRequestId)
                    {
                        return;
                    }
                    var subgroupResult = subgroupInfoTask.Result;
                    subgroupResult.Insert(0, new SubgroupInfo { Id = int.MinValue, Name = "所有" });
                    SubgroupComboBox.ItemsSource = subgroupResult;
                    SubgroupComboBox.SelectedValue = rule.SubgroupId ?? int.MinValue;
                    var typeResult = typeInfoTask.Result;
                    typeResult.Insert(0, new TypeInfo { Id = int.MinValue, Name = "所有" });
                    TypeComboBox.ItemsSource = typeResult;
                    TypeComboBox.SelectedValue = rule.TypeId ?? int.MinValue;
                    cachedResourceList.Clear();
                    previewResults.Clear();
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the window keeps whatever lists it showed before.
                Logger.Warning(ex, "AddAutoDownload.cs->UpdatePreview->S_fail", "在更新预览时发生未处理异常");
            }
            finally
            {
                // Only the newest run hides the loading overlay; a stale run leaves it up for the
                // run still in progress.
                if (currentTask == previewRequestId)
                {
                    LoadingGrid.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void OnBrowseFolderClick(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "请选择下载保存文件夹";
            dialog.ShowNewFolderButton = true;
            // Any result other than Cancel takes the chosen path.
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {
                FolderTextBox.Text = dialog.SelectedPath;
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Each check shows a message and focuses the offending field, then stops at the first
        /// failure; the rule is changed only after all checks pass.
        /// </summary>
        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.JoinKeywords()))
            {
                EventBaseExtension.Invoke(new MessageBoxEvent("请至少添加一个关键词", "输入错误", MessageBoxButton.OK));
                KeywordTextBox.Focus();
                return;
            }
            if (string.IsNullOrWhiteSpace(FolderTextBox.Text))
            {
                EventBaseExtension.Invoke(new MessageBoxEvent("请选择保存文件夹", "输入错误", MessageBoxButton.OK));
                FolderTextBox.Focus();
                return;
            }
            // A rooted path such as C:\Downloads parses as an absolute file URI; a relative entry
            // such as "downloads" fails.
            if (!Uri.TryCreate(FolderTextBox.Text, UriKind.Absolute, out _))
            {
                EventBaseExtension.Invoke(new MessageBoxEvent("保存文件夹不是有效的路径", "输入错误", MessageBoxButton.OK));
                FolderTextBox.Focus();
                return;
            }
            // Parsing as ushort limits the count to 1 through 65535; "0", "-1" and "70000" are all
            // rejected.
            if (!ushort.TryParse(this.MaxCountTextBox.Text, out var maxResult)
                || maxResult == 0)
            {
                EventBaseExtension.Invoke(new MessageBoxEvent("请输入正确的最大自动下载数量", "输入错误", MessageBoxButton.OK));
                MaxCountTextBox.Focus();
                return;
            }
            DateTime startTime;
            // The start time is parsed only when its box is ticked; otherwise the text is ignored
            // and the rule gets null.
            if (SetStartTimeCheckBox.IsChecked == true &&
                !DateTime.TryParse(this.StartTimeTextBox.Text, out startTime))
            {
                EventBaseExtension.Invoke(new MessageBoxEvent("请输入正确的开始时间", "输入错误", MessageBoxButton.OK));
                StartTimeTextBox.Focus();
                return;
            }
            if (string.IsNullOrWhiteSpace(DescriptionTextBox.Text))
            {
                EventBaseExtension.Invoke(new MessageBoxEvent("请输入规则描述", "输入错误", MessageBoxButton.OK));
                DescriptionTextBox.Focus();
                return;
            }
            int limitFileSize = this.LimitFileSize;
            this.rule.Keyword = this.JoinKeywords();
            var subgroupId = SubgroupComboBox.SelectedValue as int?;
            // The int.MinValue "all" entry is stored as null; a null SelectedValue also stays
            // null.
            this.rule.SubgroupId = subgroupId == int.MinValue ? null : subgroupId;
            // Empty combo box text is stored under the same name as the "all" entry.
            this.rule.SubgroupName = string.IsNullOrWhiteSpace(SubgroupComboBox.Text) ? "所有" : SubgroupComboBox.Text;
            var typeId = TypeComboBox.SelectedValue as int?;
            this.rule.TypeId = typeId == int.MinValue ? null : typeId;
            this.rule.TypeName = string.IsNullOrWhiteSpace(TypeComboBox.Text) ? "所有" : TypeComboBox.Text;
            this.rule.Folder = FolderTextBox.Text;
            this.rule.IsEnabled = this.EnableRuleCheckBox.IsChecked == true;
            this.rule.AutoStart = this.AutoStartCheckBox.IsChecked == true;
            // Safe to use int.Parse here because the ushort check above has already accepted this
            // text.
            this.rule.MaxCount = int.Parse(this.MaxCountTextBox.Text);
            this.rule.Description = DescriptionTextBox.Text;
            this.rule.StartTime = SetStartTimeCheckBox.IsChecked == true ? DateTime.Parse(this.StartTimeTextBox.Text) : null;
            this.rule.CreatedTime = DateTime.Now;
            this.rule.ChooseNewerIfDuplicate = this.ChooseNewerWhenDuplicateCheckBox.IsChecked == true;
            this.rule.LimitFileSize = limitFileSize;
            // The format gives a two-digit year, month, day and hour, then a literal 0, so every
            // save within one UTC hour gets the same nine-digit number.
            this.rule.Version = long.Parse(DateTime.UtcNow.ToString("yyMMddHH0", System.Globalization.CultureInfo.InvariantCulture));
            this.DialogResult = true;
            this.Close();
        }

        private void OnHelpClick(object sender, RoutedEventArgs e)
        {
            EventBaseExtension.Invoke(new MessageBoxEvent(PeldeRen.Client.Properties.Resources.dDo7iwcC2a(), "帮助", MessageBoxButton.OK));
        }

        /// <summary>
        /// Chips are rebuilt from the stored keyword before the first preview, so that preview uses
        /// the rule's current keywords.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The stored keyword holds the chips joined with ':', as JoinKeywords writes it.
            foreach (var keyword in (rule.Keyword ?? string.Empty).Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
            {
                keywords.Add(keyword);
            }
            KeywordList.ItemsSource = keywords;
            UpdatePreview();
        }

        /// <summary>
        /// The typed text becomes a keyword chip unless it is blank or already there.
        /// </summary>
        private void HandleKeyword()
        {
            // The box is cleared even when the text is rejected as blank or as a duplicate.
            var keyword = KeywordTextBox.Text.Trim();
            KeywordTextBox.Text = string.Empty;
            if (keyword.Length == 0 || !IsNewKeyword(keyword))
            {
                return;
            }
            keywords.Add(keyword);
            UpdatePreview();
        }

        private void OnKeywordLostFocus(object sender, RoutedEventArgs e)
        {
            this.HandleKeyword();
        }

        private void OnSubgroupSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterResult();
        }

        private void OnTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterResult();
        }

        private void OnRemoveKeywordClick(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the chip's keyword, and a preview runs only if a chip was
            // actually removed.
            var keyToRemove = ((Button)sender).Tag.ToString();
            if (this.keywords.Remove(keyToRemove))
            {
                this.UpdatePreview();
            }
        }

        /// <summary>
        /// Matching ignores case under the current culture, so "Abc" counts as a duplicate of
        /// "abc".
        /// </summary>
        private bool IsNewKeyword(string keyword)
        {
            return !this.keywords.Contains(keyword, StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Works only on cachedResourceList; a null or int.MinValue selection applies no filter for
        /// that combo box.
        /// </summary>
        private void FilterResult()
        {
            var filteredResult = this.cachedResourceList.AsEnumerable();
            var subgroupId = (SubgroupComboBox.SelectedValue) as int? ?? int.MinValue;
            var typeId = (TypeComboBox.SelectedValue) as int? ?? int.MinValue;
            if (subgroupId != int.MinValue)
            {
                filteredResult = filteredResult.Where(ri => ri.SubgroupId == subgroupId);
            }

            if (typeId != int.MinValue)
            {
                filteredResult = filteredResult.Where(ri => ri.TypeId == typeId);
            }
            // Rebuilding the bound collection replaces the whole visible list with the filtered
            // items.
            previewResults.Clear();
            foreach (var item in filteredResult)
            {
                previewResults.Add(item);
            }
        }

        /// <summary>
        /// The duplicate choice is applied by FilterResources on the server results, so the preview
        /// must be fetched again.
        /// </summary>
        private void OnChooseNewerClick(object sender, RoutedEventArgs e)
        {
            UpdatePreview();
        }

        /// <summary>
        /// 当按下键盘时的处理方法
        /// </summary>
        private void OnKeywordPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking these keys handled stops the space from being typed and stops Tab from
            // moving focus, so each of them only commits the chip.
            if (e.Key == Key.Space || e.Key == Key.Return || e.Key == Key.Tab)
            {
                this.HandleKeyword();
                e.Handled = true;
            }
        }
    }
}
