/*
 * Runs as a background command whose Execute starts three recurring timers on the same instance.
 * The first timer syncs and parses auto-download rules, then either notifies about matches or
 * downloads them. The second timer refreshes the library view model on a configured period. The
 * third timer uploads stored telemetry with a signed request. Once Execute has run, CanExecute
 * reports false, and rule, refresh and upload errors are logged as warnings rather than thrown out
 * of the timer callbacks.
 */
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Provider;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.Injection;
using Torlatro.Log;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using LibraryViewModels;
using Telemetry;

namespace BackgroundCommands3
{
    class AutoDownloadCommand : GeneralInjected, IBackgroundCommand
    {
        private IAutoDownloadManager _autoDownloadManager;
        [Inject]
        public IAutoDownloadManager AutoDownloadManager
        {
            get => _autoDownloadManager;
            set => _autoDownloadManager = value;
        }

        /// <summary>
        /// Holds the timer so it stays reachable; a System.Threading.Timer with no live reference
        /// can be collected and stop firing.
        /// </summary>
        private object _autoDownloadTimer;

        private object _libraryRefreshTimer;

        private object _telemetryTimer;

        private bool _started;

        /// <summary>
        /// True while a telemetry upload is running, so one-minute ticks that overlap a slow upload
        /// return at once; it is cleared in the finally block.
        /// </summary>
        private bool bCheckForTelemetryState;

        public async Task Execute(object a)
        {
            _started = true;
            // The first rule check runs 15 seconds after Execute, then every 15 minutes.
            _autoDownloadTimer = new Timer(OnAutoDownloadTimer, null, TimeSpan.FromSeconds(15), TimeSpan.FromMinutes(15));
            // Clamps the configured period to at least one minute; a setting of 0 gives a 1-minute
            // delay and period.
            var refreshMinutes = Math.Max(GlobalConfig.Library.Config.RefreshTimerPeriodMinutes, 1);
            _libraryRefreshTimer = new Timer(OnLibraryRefreshTimer, null, TimeSpan.FromMinutes(refreshMinutes), TimeSpan.FromMinutes(refreshMinutes));
            _telemetryTimer = new Timer(OnTelemetryTimer, null, TimeSpan.FromSeconds(20), TimeSpan.FromMinutes(1));
        }

        public async Task<bool> CanExecute(object a)
        {
            return !_started;
        }

        public string Name => "自动检查规则并下载";

        /// <summary>
        /// Each parsed entry pairs a rule (Key) with the resources found for it (Value). An
        /// exception here ends processing of the remaining rules for this tick.
        /// </summary>
        private async Task ProcessRulesAsync()
        {
            try
            {
                await AutoDownloadManager.SyncAllRules();

                var _rules = await AutoDownloadManager.ParseAllRules();
                foreach (var _rule in _rules)
                {
                    // A rule with AutoStart false and, say, 3 matches only gets a tip reporting 3
                    // and is never downloaded.
                    if (_rule.Key.AutoStart == false && _rule.Value.Count > 0)
                    {
                        await
                            Torlatro.EventService.EventBaseExtension.Invoke<ShowBalloonTipEvent>(new ShowBalloonTipEvent("自动下载提醒",
                                string.Format("{0} 发现{1}个可下载资源。", _rule.Key.Description, _rule.Value.Count), 1));
                        // Waits 5 seconds after each tip before moving to the next rule, so tips
                        // for several rules appear one after another.
                        await Task.Delay(TimeSpan.FromSeconds(5));
                        continue;
                    }

                    // Rules with no matches are skipped here whatever their AutoStart value, so
                    // DownloadRule never gets an empty list.
                    if (_rule.Value.Any() == false)
                        continue;

                    // The returned count is used only to decide whether to show the new-resource
                    // tip.
                    var count = await AutoDownloadManager.DownloadRule(_rule.Key, _rule.Value);
                    if (count > 0 && GlobalConfig.Connection.Config.AutoDownloadNewResourceNotification)
                    {
                        await
                            Torlatro.EventService.EventBaseExtension.Invoke<ShowBalloonTipEvent>(new ShowBalloonTipEvent("自动下载提醒",
                                string.Format("{0} 有 {1} 个新资源", _rule.Key.Description, count), 1));
                        await Task.Delay(TimeSpan.FromSeconds(5));
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Warning(exception, "下载错误", "[AutoDownloadCommand.cs]Execute", 104);
            }
        }

        /// <summary>
        /// When refresh is disabled the timer keeps firing but does nothing. Otherwise it awaits
        /// RefreshAsync before calling RefreshLibrary.
        /// </summary>
        private async Task RefreshLibraryAsync()
        {
            if (!GlobalConfig.Library.Config.EnableRefreshTimer)
                return;

            var injectionContext = InjectionContext.Default;
            var libraryViewModel = injectionContext.GetObject<LibraryViewModel>();
            await libraryViewModel.RefreshAsync();

            Logger.Info("Library refresh timer elapsed.");
            libraryViewModel.RefreshLibrary(true, true, true, true, false);
        }

        public AutoDownloadCommand()
        {
            this.Inject();
        }

        /// <summary>
        /// async void callback: ProcessRulesAsync catches its own exceptions, so none reach the
        /// timer thread.
        /// </summary>
        private async void OnAutoDownloadTimer(object a)
        {
            await ProcessRulesAsync();
        }

        private async void OnLibraryRefreshTimer(object a)
        {
            try
            {
                await RefreshLibraryAsync();
            }
            catch (Exception exception)
            {
                Logger.Warning(exception, "刷新库错误", "[AutoDownloadCommand.cs]OnLibraryRefreshTimer", 142);
            }
        }

        private async void OnTelemetryTimer(object a)
        {
            await CheckForTelemetry();
        }

        /// <summary>
        /// Uploads at most one batch per call. A null stream or empty content returns early without
        /// resetting storage or updating LastTelemetryConnect.
        /// </summary>
        private async Task CheckForTelemetry()
        {
            if (bCheckForTelemetryState) return;

            if (GlobalConfig.User.Config.EnableTelemetry == false)
                return;

            // Creates and saves the anonymous id before the first upload, so later uploads reuse
            // the same id.
            if (GlobalConfig.User.Config.AnonymousId == Guid.Empty)
            {
                GlobalConfig.User.Config.AnonymousId = Guid.NewGuid();
                GlobalConfig.User.Save();
            }

            if ((DateTime.Now - GlobalConfig.User.Config.LastTelemetryConnect)?.TotalMinutes < 0)
            {
                return;
            }

            // Set only after the early-exit checks pass; the finally clears it on every path,
            // including the returns inside try.
            bCheckForTelemetryState = true;
            try
            {
                var _storage = InjectionContext.Default.GetObject<TelemetryStorage>();
                using (MemoryStream _compressStream = new MemoryStream())
                {
                    using (var _stream = _storage.OpenTelemetryStream())
                    {
                        if (_stream == null)
                            return;

                        // Copies the stream into memory so its length can be checked and it can be
                        // posted after the source is disposed.
                        await _stream.CopyToAsync(_compressStream);
                    }

                    if (_compressStream.Length <= 0)
                        return;

                    // Rewinds after the copy; otherwise StreamContent would read from the end and
                    // send no bytes.
                    _compressStream.Position = 0;

                    var _client = HttpClientFactory.Default.GetHttpClient();
                    var _data = new StreamContent(_compressStream);

                    //计算安全校验
                    var _id = GlobalConfig.User.Config.AnonymousId;
                    // A random number scaled by a fixed factor, not a time; the real time goes in
                    // utcnow, and both are part of the signed string.
                    long timestamp = 68047081L * new Random().Next(10000000, 99999999);
                    // Whole seconds since the Unix epoch in UTC, with the fraction truncated.
                    var utcnow = (long) (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc))
                        .TotalSeconds;
                    var hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes($"id={_id}; timestamp={timestamp}; utcnow={utcnow}; key=YOUR_TELEMETRY_SIGN_KEY"));
                    StringBuilder builder = new StringBuilder(32);
                    // Writes each of the 16 MD5 bytes as two lowercase hex digits, 32 characters
                    // in all.
                    foreach (var t in hash)
                        builder.AppendFormat("{0:x2}", t);

                    // The query repeats the exact id, timestamp and utcnow values that were
                    // hashed, followed by the signature.
                    var url =
                        "http://telemetry-api.example/api/v1/telemetry/submit" +
                        $"?anonymousId={_id}" +
                        $"&timestamp={timestamp}" +
                        $"&utcnow={utcnow}" +
                        $"&sign={builder}";

                    // Only an exception skips the reset below; the response status is not
                    // inspected.
                    await _client.PostAsync(url, _data);
                }

                // Clears sent telemetry and records the upload time.
                _storage.Reset();
                GlobalConfig.User.Config.LastTelemetryConnect = DateTime.Now;
                GlobalConfig.User.Save();
            }
            catch (Exception exception)
            {
                Logger.Warning(exception, "请求发送失败", "[AutoDownloadCommand.cs]Execute", 180);
            }
            finally
            {
                bCheckForTelemetryState = false;
            }
        }
    }
}
