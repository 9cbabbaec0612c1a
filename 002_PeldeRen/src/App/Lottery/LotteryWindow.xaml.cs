/*
 * Collects lottery options from the dialog's controls into a LotterySettings object, then
 * downloads the entries for the current match from the lottery service and closes the dialog with
 * a result of true. Cancel closes it with false. The caller reads the collected options through
 * GetSettings after ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Newtonsoft.Json;
using PeldeRen.Client.AppWindow.Tv;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Log;


namespace App.Lottery
{
    /// <summary>
    /// LotteryWindow.xaml 的交互逻辑
    /// </summary>
    internal partial class LotteryWindow : InjectedWindow
    {

        /// <summary>
        /// Supplies the current match's episode id and token for the request; it is filled by
        /// injection and must be set before OK is clicked.
        /// </summary>
        [Inject]
        public Zensatec.ClientModel.IContext Context { get; set; }

        /// <summary>
        /// OK replaces this with a new instance, so anything passed to SetSettings beforehand does
        /// not reach the final result.
        /// </summary>
        private LotterySettings _settings;

        public LotteryWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets the lottery settings.
        /// </summary>
        public LotterySettings GetSettings()
        {
            // Returns null until OK has run or SetSettings was called.
            return _settings;
        }

        /// <summary>
        /// Sets the lottery settings.
        /// </summary>
        public void SetSettings(LotterySettings lotterySettings)
        {
            _settings = lotterySettings;
        }

        private async void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The window stays disabled with the ring showing for the rest of the handler, because
            // it closes on both the success and failure paths.
            IsEnabled = false;
            ProgressRing.Visibility = Visibility.Visible;
            _settings = new LotterySettings();

            // 抽选方式
            if (PickByDanmakuRadioButton.IsChecked == true)
            {
                _settings.PickMode = PickMode.ByComment;
            }
            else
            {
                _settings.PickMode = PickMode.ByUser;
            }

            // 起始时间
            if (FromStartRadioButton.IsChecked == true)
            {
                _settings.TimeMode = TimeMode.FromStart;
                // DateTime.MinValue serves as "no lower time bound".
                _settings.FromTime = DateTime.MinValue;
            }
            else if (FromTimeRadioButton.IsChecked == true)
            {
                _settings.TimeMode = TimeMode.FromTime;

                int hour;
                int minute;

                // A failed parse yields 0, so empty or non-numeric text counts as hour 0.
                int.TryParse(HourTextBox.Text, out hour);

                int.TryParse(MinuteTextBox.Text, out minute);

                if (hour < 0 || hour >= 24)
                {
                    hour = 0;
                }

                // An out-of-range value falls back to 0 instead of being clamped: hour "9" with
                // minute "75" gives 09:00.
                if (minute < 0 || minute >= 60)
                {
                    minute = 0;
                }

                // Uses today's local date, so hour 14 and minute 30 give today at 14:30.
                _settings.FromTime = DateTime.Now.Date.AddHours(hour).AddMinutes(minute);
            }
            else
            {
                // Used when neither of the other two time options is checked.
                _settings.TimeMode = TimeMode.Manual;
            }

            // 过滤
            _settings.Filter = FilterTextBox.Text.Trim();

            // 忽略被封印的用户
            _settings.IgnoreBannedUser = IgnoreUserCheckBox.IsChecked == true;

            // 开始获取数据
            var episodeId = Context.CurrentMatch.EpisodeId;
            var token = Context.CurrentMatch.Token;
            var client = HttpClientFactory.Default.GetHttpClient();
            try
            {
                // The query string is appended directly to the configured base URL.
                var str = await client.GetStringAsync(Zensatec.Configuration.GlobalConfig.Connection.Config.LotteryServiceUrl + "user?episode=" + episodeId + "&token=" + token);
                var users = JsonConvert.DeserializeObject<LotteryDanmaku[]>(str);
                // A JSON null deserializes to null, which becomes an empty list.
                _settings.UserData = users?.ToList() ?? new List<LotteryDanmaku>();
            }
            catch (Exception ex)
            {
                // Any failure is reported, logged and replaced by an empty list, so the dialog
                // still closes with true.
                await new MessageBoxEvent("获取抽选数据失败", "", MessageBoxButton.OK).Invoke(null);
                Logger.Warning(ex, "", "", 82);
                _settings.UserData = new List<LotteryDanmaku>(0);
            }

            // 保存
            SetSettings(_settings);
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
