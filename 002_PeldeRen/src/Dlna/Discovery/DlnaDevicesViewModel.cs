/*
 * Builds and keeps a bindable list of DLNA renderers for casting one file. LoadDevices first fills
 * DeviceCollection from the device history in GlobalConfig.WebHost.Config. It then starts a
 * DeviceSearcher, and each device that searcher reports is probed off the UI thread and merged
 * into the list on the UI thread. An item's TryPlay command picks a local address on the device's
 * subnet, registers the file with FileStorage.HostController, sends the device a URL to it, and
 * moves the device to the end of the stored history. IsSearching prevents overlapping searches
 * until StopSearching clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using App.UiDispatch;
using Zensatec.Configuration;
using FirstFloor.ModernUI.Presentation;
using PeldeRen.Client.AppWindow.Dlna;
using Torlatro.EventService;
using Torlatro.EventService.Event;

namespace Dlna.Discovery
{
    internal class DlnaDevicesViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// The file to cast, stored as given and handed to RegisterName once per play attempt.
        /// </summary>
        private readonly object _fileName;

        public DlnaDevicesViewModel(string fileName)
        {
            _deviceCollection = new ObservableCollection<DeviceItem>();
            _fileName = fileName;
            // A token is created only when the config holds none (null, empty or whitespace) and
            // is saved at once, so later instances reuse the token that TryPlay puts into every
            // play URL.
            if (!string.IsNullOrWhiteSpace(Zensatec.Configuration.GlobalConfig.WebHost.Config.DlnaToken))
                return;
            Zensatec.Configuration.GlobalConfig.WebHost.Config.DlnaToken = Guid.NewGuid().ToString();
            Zensatec.Configuration.GlobalConfig.WebHost.Save();
        }

        public void LoadDevices()
        {
            // A second call while searching does nothing; only StopSearching clears the flag, so a
            // new search needs StopSearching first.
            if (IsSearching)
                return;
            IsSearching = true;
            Torlatro.Log.Logger.Info("开始搜索DLNA设备");
            // Clearing first drops both history entries and found devices from an earlier run
            // before the list is rebuilt.
            DeviceCollection.Clear();
            DlnaDeviceHistory[] histories = Zensatec.Configuration.GlobalConfig.WebHost.Config.DlnaDevices ?? new DlnaDeviceHistory[0];
            foreach (var history in histories)
            {
                // History devices are built from the stored URL and name without probing. They are
                // marked IsFromHistory, get a remove command, and show the stored IP as their
                // description.
                var device = new DLNADevice(history.Url)
                {
                    FriendlyName = history.FriendlyName
                };
                var item = new DeviceItem
                {
                    IsFromHistory = true,
                    Name = history.FriendlyName,
                    Url = history.Url,
                    TryPlayCommand = new RelayCommand(async o => await TryPlay(device), null),
                    RemoveFromHistoryCommand = new RelayCommand(o => RemoveFromHistory(device.Url), null),
                    Description = history.Ip
                };
                item.SetDevice(device);
                DeviceCollection.Add(item);
            }

            // The handler is attached before Start, so it is in place when the searcher begins
            // reporting devices.
            _searcher = new DeviceSearcher();
            ((DeviceSearcher)_searcher).ondevicefind += OnDeviceFound;
            ((DeviceSearcher)_searcher).Start();
        }

        public void StopSearching()
        {
            Torlatro.Log.Logger.Info("停止搜索DLNA设备");
            // The null check allows calling StopSearching before any LoadDevices, or twice;
            // IsSearching is reset either way.
            if (_searcher != null)
            {
                ((DeviceSearcher)_searcher).Stop();
                _searcher = null;
            }
            IsSearching = false;
        }

        private void OnDeviceFound(object sender, string url)
        {
            // The connection check runs on a thread pool thread rather than in the searcher's
            // callback; a device that fails IsConnected is never added.
            Task.Run(() =>
            {
                Torlatro.Log.Logger.Info("发现DLNA设备：" + url);
                var device = new DLNADevice(url);
                if (!device.IsConnected())
                    return;
                // Lookups and changes to the bound collection are marshalled to the UI thread,
                // which also serialises concurrent found events.
                DispatcherInvoker.InvokeOnUiThread(new Action(() =>
                {
                    // Matching by URL merges a live device into its history entry: IsFromHistory
                    // becomes false, the live name and IP replace the stored ones, and the remove
                    // command is cleared. A URL reported twice updates the same item instead of
                    // adding a duplicate.
                    var item = DeviceCollection.FirstOrDefault(d => d.Url == url);
                    if (item != null)
                    {
                        item.IsFromHistory = false;
                        item.Url = url;
                        item.SetDevice(device);
                        item.Name = device.FriendlyName;
                        item.Description = device.IP;
                        item.TryPlayCommand = new RelayCommand(async o => await TryPlay(device), null);
                        item.RemoveFromHistoryCommand = null;
                    }
                    else
                    {
                        item = new DeviceItem
                        {
                            Url = url,
                            Name = device.FriendlyName,
                            Description = device.IP,
                            TryPlayCommand = new RelayCommand(async o => await TryPlay(device), null),
                            IsFromHistory = false
                        };
                        item.SetDevice(device);
                        DeviceCollection.Add(item);
                    }
                    Torlatro.Log.Logger.Info("添加DLNA设备：" + item.Name + " Ip:" + device.IP);
                }), DispatcherPriority.Normal);
            });
        }

        private async Task TryPlay(DLNADevice device)
        {
            // IsConnecting stays true for the whole attempt and is reset in finally, whether the
            // attempt plays, shows the no-address box or throws.
            IsConnecting = true;
            try
            {
                Torlatro.Log.Logger.Info("开始连接设备:" + device.FriendlyName + " Ip:" + device.IP);
                var ips = NetworkQueries.AddressLookup.GetLocalAddresses();
                var ip = ips?.FirstOrDefault(i => new Regex("\\d+\\.\\d+\\.\\d+").Match(i.ToString()).ToString() == new Regex("\\d+\\.\\d+\\.\\d+").Match(device.IP).ToString());
                if (ip == null)
                {
                    // Logs the available local addresses for diagnosis; a null list is logged as
                    // empty.
                    Torlatro.Log.Logger.Info("TryConnectToDevice失败 本机可用Ip:" + string.Join(";", ips?.Select(k => k.ToString()) ?? new string[0]));
                    await new MessageBoxEvent($"无法连接到设备:{device.FriendlyName} Ip：{device.IP}", "提示", MessageBoxButton.OK).Invoke(null);
                    return;
                }

                // The URL combines the chosen local address, the host's port, this registration id
                // and the config token; the logged copy replaces the token with asterisks.
                var id = FileStorage.HostController.RegisterName(_fileName);
                var urlFormat = "http://{0}:{1}/dlna/file?Id={2}&token={3}";
                var url = string.Format(urlFormat, ip, FileStorage.HostController.Port, id, Zensatec.Configuration.GlobalConfig.WebHost.Config.DlnaToken);
                Torlatro.Log.Logger.Info("开始投放视频：" + string.Format(urlFormat, ip, FileStorage.HostController.Port, id, "***"));
                // History is written only after TryToPlayFile returns without throwing.
                await Task.Run(() => device.TryToPlayFile(url));

                var existDevices = Zensatec.Configuration.GlobalConfig.WebHost.Config.DlnaDevices;
                var list = existDevices != null ? existDevices.ToList() : new List<DlnaDeviceHistory>();
                // Removing entries with the same URL before appending keeps one entry per device,
                // moved to the end with a fresh LastConnect.
                list.RemoveAll(d => d.Url == device.Url);
                list.Add(new DlnaDeviceHistory()
                {
                    Url = device.Url,
                    FriendlyName = device.FriendlyName,
                    Ip = device.IP,
                    LastConnect = DateTime.Now
                });
                Zensatec.Configuration.GlobalConfig.WebHost.Config.DlnaDevices = list.ToArray();
                Zensatec.Configuration.GlobalConfig.WebHost.Save();
            }
            catch (Exception e)
            {
                // Any exception from lookup, registration, playback or saving is logged and shown
                // as a generic message instead of escaping the async command.
                Torlatro.Log.Logger.Warning(e);
                await new MessageBoxEvent("连接设备时出现异常，请检查日志", "提示", MessageBoxButton.OK).Invoke(null);
            }
            finally
            {
                IsConnecting = false;
            }
        }

        private void RemoveFromHistory(string url)
        {
            List<DlnaDeviceHistory> histories = null;
            histories = Zensatec.Configuration.GlobalConfig.WebHost.Config.DlnaDevices != null
                    ? Zensatec.Configuration.GlobalConfig.WebHost.Config.DlnaDevices.ToList()
                    : new List<DlnaDeviceHistory>();
            // An unknown URL leaves the history and the list as they were.
            histories.RemoveAll((d) => d.Url == url);
            Zensatec.Configuration.GlobalConfig.WebHost.Config.DlnaDevices = histories.ToArray();
            var item = DeviceCollection.FirstOrDefault((d) => d.Url == url);
            if (item != null)
            {
                DeviceCollection.Remove(item);
            }
        }

        /// <summary>
        /// Both flag setters raise change notification on every set, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                _isSearching = value;
                OnPropertyChanged("IsSearching");
            }
        }

        public bool IsConnecting
        {
            get { return _isConnecting; }
            set
            {
                _isConnecting = value;
                OnPropertyChanged("IsConnecting");
            }
        }

        public ObservableCollection<DeviceItem> DeviceCollection
        {
            get { return _deviceCollection; }
            set
            {
                _deviceCollection = value;
                OnPropertyChanged("DeviceCollection");
            }
        }

        /// <summary>
        /// The searcher is stored as object and cast to DeviceSearcher at each use; it is null
        /// before LoadDevices and after StopSearching.
        /// </summary>
        private object _searcher;
        private bool _isSearching;
        private bool _isConnecting;
        private ObservableCollection<DeviceItem> _deviceCollection;
    }
}
