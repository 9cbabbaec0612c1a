/*
 * Backs a TV channel page: it loads the channel list from TvManager, keeps the full result in
 * allChannels and shows a filtered copy in ChannelList, and turns a typed address or a chosen
 * channel into playback. Both playback paths first pass the address to LiveAddressResolver, store
 * any resolved source in AppHost.Requiredlist, set the Uri on Context, select AppHost index 0 and
 * then await FrameHelperManager.LoadFile. IsIdle is set to false while these async steps run and
 * back to true at their normal ends. Typed addresses are kept as lowercased history lines in a
 * file that the constructor reads once and that each change rewrites in full.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using PeldeRen.Client.AppWindow;
using PeldeRen.Client.AppWindow.Tv;
using PeldeRen.Client.Pages;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Linking;
using LiveResolver;
using ResolverErrors;
using Resources2;
using StreamModels;
using LiveChannelBindings;

namespace TvChannels
{
    class TvChannelViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Starts true, so the page counts as idle before any refresh has run.
        /// </summary>
        private bool isIdle = true;
        private string searchText = "";
        private ObservableCollection<TvChannelItemVM> channelList = new ObservableCollection<TvChannelItemVM>();
        private string inputUrl;
        /// <summary>
        /// The unfiltered list from the last successful refresh; Search rebuilds ChannelList from
        /// it.
        /// </summary>
        private List<TvChannelItemVM> allChannels;
        private ObservableCollection<string> inputUrlCompletionCollection = new ObservableCollection<string>();
        /// <summary>
        /// The history file path, joined from two resource strings with the platform directory
        /// separator.
        /// </summary>
        private readonly string inputUrlCompletionFileName =
            GetResourceString(6864) + Path.DirectorySeparatorChar + GetResourceString(22552);

        /// <summary>
        /// These services are filled in by property injection, and the constructor uses none of
        /// them.
        /// </summary>
        [Inject]
        public ITvManager TvManager { get; set; }
        [Inject]
        public IFrameHelperManager FrameHelperManager { get; set; }
        [Inject]
        public IContext Context { get; set; }
        [Inject]
        public IUserManager UserManager { get; set; }

        public TvChannelViewModel()
        {
            RefreshCommand = new RelayCommand(RefreshChannels);
            SearchCommand = new RelayCommand(Search);
            PlayCommand = new RelayCommand(PlayChannel);
            LoadCommand = new RelayCommand(LoadUrl);
            ShowPrivateChannelWindowCommand = new RelayCommand(ShowPrivateChannelWindow);
            DeleteUrlCompletionCommand = new RelayCommand(DeleteUrlCompletion);
            AddUserChannelCommand = new RelayCommand(AddChannel);
            DeleteChannelCommand = new RelayCommand(DeleteChannel);

            // Each line of the file becomes one entry; without the file the history stays empty.
            if (File.Exists(inputUrlCompletionFileName))
                InputUrlCompletionCollection = new ObservableCollection<string>(File.ReadAllLines(inputUrlCompletionFileName));
        }

        /// <summary>
        /// The login check comes before the argument is examined, so a logged-out user gets the
        /// message even when no channel was passed.
        /// </summary>
        private async void DeleteChannel(object a)
        {
            if (UserManager.Status.LoginStatus != LoginStatus.LoggedIn)
            {
                ModernDialog.ShowMessage(GetResourceString(72382), GetResourceString(22600), MessageBoxButton.OK);
                return;
            }
            TvChannelItemVM channel = a as TvChannelItemVM;
            if (channel == null)
                return;
            // The confirmation text puts the channel name after a blank line; answering No or
            // closing the dialog gives false and cancels.
            if (!ModernDialog.ShowMessage(GetResourceString(72412) + Environment.NewLine + Environment.NewLine + channel.ChannelName,
                GetResourceString(72436), MessageBoxButton.YesNo).GetValueOrDefault())
                return;
            try
            {
                await TvManager.DeleteUserChannel(channel.ChannelId, UserManager.Status.UserId, UserManager.Status.Token);
                // RefreshChannels is async void, so this call returns at its first await and the
                // full list reloads in the background.
                RefreshChannels(null);
            }
            catch (Exception ex)
            {
                ModernDialog.ShowMessage(GetResourceString(72456) + Environment.NewLine + ex.ToString(), GetResourceString(72486), MessageBoxButton.OK);
            }
        }

        private void AddChannel(object a)
        {
            if (UserManager.Status.LoginStatus != LoginStatus.LoggedIn)
            {
                ModernDialog.ShowMessage(GetResourceString(22578), GetResourceString(22600), MessageBoxButton.OK);
                return;
            }
            // Only a true dialog result triggers a reload; false or null leaves the list as it is.
            if (new AddChannelWindow().ShowDialogEx().GetValueOrDefault())
                RefreshChannels(null);
        }

        private void ShowPrivateChannelWindow(object a)
        {
            new PrivateChannelWindow().ShowDialogEx();
        }

        private async void LoadUrl(object a)
        {
            if (string.IsNullOrWhiteSpace(InputUrl))
                return;
            IsIdle = false;

            string url = InputUrl.Trim();
            Logger.Info(GetResourceString(72498) + url);
            // Error code for the switch below: 0 means play, 1 means the resolve failed and 2
            // means a bad address.
            int error = 0;
            try
            {
                // An address containing this resource string, in any letter case, is sent to the
                // bad-address branch by throwing the exception caught below.
                if (url.IndexOf(GetResourceString(5920), StringComparison.InvariantCultureIgnoreCase) >= 0)
                    throw new UriFormatException();

                StreamInfo result = await LiveAddressResolver.ResolveAsync(url, true);
                // A null result means the address is played as typed, and any source list left
                // from an earlier play is cleared.
                if (result != null)
                {
                    url = result.GetUrl();
                    Logger.Info(GetResourceString(72530) + url);
                    AppHost.Requiredlist = new List<SourceBinding>
                    {
                        new SourceBinding { Source = result.Source, Label = result.GetLabel() }
                    };
                }
                else
                {
                    AppHost.Requiredlist = null;
                }
                Logger.Info(GetResourceString(72568) + url);
                // new Uri throws UriFormatException for a string that is not a valid absolute
                // address, so input such as "abc" ends up as error 2.
                Context.CurrentUri = new Uri(url);
            }
            catch (ResolveFailedException)
            {
                error = 1;
            }
            catch (UriFormatException)
            {
                error = 2;
            }

            switch (error)
            {
                case 1:
                    await EventBaseExtension.Invoke(
                        new MessageBoxEvent(GetResourceString(72594), GetResourceString(72646), MessageBoxButton.OK), null);
                    IsIdle = true;
                    break;
                case 2:
                    await EventBaseExtension.Invoke(
                        new MessageBoxEvent(GetResourceString(72662), GetResourceString(72704), MessageBoxButton.OK), null);
                    IsIdle = true;
                    break;
                default:
                    // The history records the final address, which is the resolved one when
                    // resolving succeeded, not necessarily what was typed.
                    AddInputUrlHistory(url);
                    // A typed address has no channel entry behind it, so any match left from an
                    // earlier channel play is cleared.
                    Context.CurrentMatch = null;
                    AppHost.SetSelectedIndex(0);
                    await FrameHelperManager.LoadFile(url);
                    IsIdle = true;
                    break;
            }
        }

        private void AddInputUrlHistory(string value)
        {
            value = value.ToLower();
            if (!InputUrlCompletionCollection.Contains(value))
                InputUrlCompletionCollection.Add(value);
            // The whole file is rewritten on each load, even when the entry was already present.
            File.WriteAllLines(inputUrlCompletionFileName, InputUrlCompletionCollection);
        }

        private void DeleteUrlCompletion(object a)
        {
            // Lowercased to match the stored form; Remove does nothing when the entry is absent,
            // but the file is still rewritten.
            string remove = a.ToString().ToLower();
            InputUrlCompletionCollection.Remove(remove);
            File.WriteAllLines(inputUrlCompletionFileName, InputUrlCompletionCollection);
        }

        /// <summary>
        /// As in LoadUrl, an address that cannot form an absolute Uri shows a message and the page
        /// returns to idle.
        /// </summary>
        private async void PlayChannel(object a)
        {
            TvChannelItemVM ac = a as TvChannelItemVM;
            if (ac == null)
            {
                return;
            }
            IsIdle = false;

            // The channel's stored address, replaced below by the resolved address when the
            // resolver returns one.
            string url = ac.Address;
            bool resolveFailed = false;
            try
            {
                StreamInfo result = await LiveAddressResolver.ResolveAsync(url, true);
                if (result != null)
                {
                    url = result.GetUrl();
                    AppHost.Requiredlist = new List<SourceBinding>
                    {
                        new SourceBinding { Source = result.Source, Label = result.GetLabel() }
                    };
                }
                else
                {
                    AppHost.Requiredlist = null;
                }
            }
            catch (ResolveFailedException)
            {
                resolveFailed = true;
            }

            if (resolveFailed)
            {
                await EventBaseExtension.Invoke(
                    new MessageBoxEvent(GetResourceString(72594), GetResourceString(72646), MessageBoxButton.OK), null);
                IsIdle = true;
                return;
            }

            Uri uri;
            // TryCreate handles a bad address without an exception, unlike LoadUrl, which relies
            // on new Uri throwing.
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                await EventBaseExtension.Invoke(
                    new MessageBoxEvent(GetResourceString(72662), GetResourceString(72704), MessageBoxButton.OK), null);
                IsIdle = true;
                return;
            }
            // CurrentFile is cleared and a match is built from the channel, so the playback state
            // refers to this channel and not to an earlier file.
            Context.CurrentFile = null;
            Context.CurrentUri = uri;
            Context.CurrentMatch = ac.ToMatchResult();
            AppHost.SetSelectedIndex(0);
            await FrameHelperManager.LoadFile(url);
            IsIdle = true;
        }

        /// <summary>
        /// Filters the cached list and does not refetch. allChannels is null until the first
        /// successful RefreshChannels, so searching earlier does nothing.
        /// </summary>
        private void Search(object a)
        {
            if (allChannels == null)
                return;
            ChannelList.Clear();
            // Where runs lazily and reads SearchText for each item; ToList is needed because
            // ForEach is defined on List.
            allChannels.Where(Filter).ToList().ForEach(ChannelList.Add);
        }

        private async void RefreshChannels(object a)
        {
            IsIdle = false;
            try
            {
                TvChannelList list = await TvManager.GetChannelList();
                // A new cached list is built, with one view model per received item made through
                // CreateChannelItem.
                allChannels = new List<TvChannelItemVM>(list.ChannelList.Select(CreateChannelItem));
                ChannelList.Clear();
                // The full list is shown after a refresh, whatever SearchText currently holds; the
                // filter applies again only on the next Search.
                allChannels.ForEach(ChannelList.Add);
            }
            catch (Exception ex)
            {
                // Failures are only logged; if GetChannelList throws, the earlier lists stay as
                // they were.
                Logger.Warning(ex, GetResourceString(8402), GetResourceString(72720), 266);
            }
            finally
            {
                // The finally block makes sure the page returns to idle whether the load succeeded
                // or failed.
                IsIdle = true;
            }
        }

        public bool IsIdle
        {
            get { return isIdle; }
            // A change notice is raised on each set, even when the value is the same.
            set
            {
                isIdle = value;
                OnPropertyChanged(GetResourceString(22612));
            }
        }

        public ICommand RefreshCommand { get; set; }

        public ICommand SearchCommand { get; set; }

        public ICommand PlayCommand { get; set; }

        public ICommand LoadCommand { get; set; }

        public ICommand ShowPrivateChannelWindowCommand { get; set; }

        public ICommand DeleteUrlCompletionCommand { get; set; }

        public ICommand AddUserChannelCommand { get; set; }

        public ICommand DeleteChannelCommand { get; set; }

        public string SearchText
        {
            get { return searchText; }
            set
            {
                searchText = value;
                OnPropertyChanged(GetResourceString(7150));
            }
        }

        public ObservableCollection<TvChannelItemVM> ChannelList
        {
            get { return channelList; }
            set
            {
                channelList = value;
                OnPropertyChanged(GetResourceString(22628));
            }
        }

        public string InputUrl
        {
            get { return inputUrl; }
            set
            {
                inputUrl = value;
                OnPropertyChanged(GetResourceString(22654));
            }
        }

        public ObservableCollection<string> InputUrlCompletionCollection
        {
            get { return inputUrlCompletionCollection; }
            set
            {
                inputUrlCompletionCollection = value;
                OnPropertyChanged(GetResourceString(22674));
            }
        }

        /// <summary>
        /// An empty SearchText matches every channel, because IndexOf of an empty string returns 0.
        /// </summary>
        private bool Filter(TvChannelItemVM a)
        {
            return a.ToString().IndexOf(SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        private TvChannelItemVM CreateChannelItem(TvChannelItem item)
        {
            TvChannelItemVM channel = new TvChannelItemVM(item);
            // A channel counts as the user's own only when a user is logged in and its UserId
            // equals the current user's id; a logged-out user owns none.
            channel.IsMyChannel = UserManager.Status.LoginStatus == LoginStatus.LoggedIn
                                  && UserManager.Status.UserId == channel.UserId;
            return channel;
        }

        /// <summary>
        /// Every user-visible text, property-change name and log text in this class comes through
        /// this lookup by numeric id.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return StringResources.GetString(id);
        }
    }
}
