/*
 * Static and instance helpers for the welcome page's view model: they filter, sort and project
 * intro and recent-play data, and open dialogs or a search page. Filter and sort helpers take
 * single items, so they fit LINQ calls, and handlers take one object parameter. Dialog and browser
 * requests go out through window extensions, the UI dispatcher or invoked events.
 */
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Presentation;
using Zensatec.Entity.Model;
using PeldeRen.Client.AppWindow;
using PeldeRen.Client.Pages.Homepage;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Zensatec.Cache.Entity;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using App.UiDispatch;
using Search.Events;

namespace PeldeRen.Client.Pages
{
    public partial class WelcomeViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Case-insensitive substring test under the current culture, so SearchText "naru" matches
        /// the title "Naruto".
        /// </summary>
        private bool MatchesSearchText(BangumiIntro a)
        {
            return a.animeTitle.IndexOf(SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        private static void OnShowPrivateChannel(object o)
        {
            WindowExtensions.ShowDialogEx(new PrivateChannelWindow());
        }

        private static async Task ShowBrowserAsync(KeywordSearchEvent e)
        {
            // The keyword is escaped before substitution, so "a b" becomes q=a%20b.
            string url = "https://www.google.com/search?q={keyword}".Replace("{keyword}", Uri.EscapeDataString(e.Keyword));
            if (e.GetValueMap() != null)
            {
                // Each extra pair is appended as &key=value, with the value escaped.
                foreach (var pair in e.GetValueMap())
                {
                    url = url + "&" + pair.Key + "=" + Uri.EscapeDataString(pair.Value);
                }
            }
            Logger.Info("try to load url: " + url);
            // The URL goes out as a ShowBrowserEvent with a null second argument.
            await EventBaseExtension.Invoke(new ShowBrowserEvent(url), null);
        }

        /// <summary>
        /// Empty handler with the one-object-parameter shape used by command callbacks.
        /// </summary>
        private static void NoOp(object o)
        {
        }

        private static bool HasExistingFile(RecentPlayEntity rp)
        {
            // File.Exists gives false for a missing or unreachable path, so such entries fail this
            // test.
            return System.IO.File.Exists(rp.FilePath);
        }

        private static RecentPlayViewObject CreateRecentPlayViewObject(RecentPlayEntity entity)
        {
            return new RecentPlayViewObject()
            {
                FilePath = entity.FilePath,
                FileName = System.IO.Path.GetFileName(entity.FilePath),
                Time = TimeSpan.FromSeconds(entity.ExitTime).ToString("mm':'ss"),
                PlayCommand = new RelayCommand(o => new LoadEvent(entity.FilePath).Invoke())
            };
        }

        private static bool IsPrefixMatch(string arg)
        {
            return arg.StartsWith("PREFIX");
        }

        private static bool IsPrefixMatchAlternate(string arg)
        {
            return arg.StartsWith("PREFIX");
        }

        private static MatchResult ChooseMatch(MatchResult[] results, string filename)
        {
            // The view model is made outside the dispatched lambda so its Result can be read from
            // the same instance here.
            var vm = new ChooseMatchWindowViewModel(results.ToList(), new FileInformation() { FilePath = filename }, false);
            DispatcherInvoker.InvokeOnUiThread(new Action(() => new ChooseMatchWindow(vm).ShowDialogEx()), DispatcherPriority.Normal);
            return vm.Result;
        }

        private static int GetFavoriteSortKey(BangumiIntro b)
        {
            // Favorited items get 0 and others 1, so an ascending sort puts favorites first.
            return b.isFavorited ? 0 : 1;
        }

        private static string GetTitle(BangumiIntro b)
        {
            return b.animeTitle;
        }

        private static bool IsFavorited(BangumiIntro bd)
        {
            return bd.isFavorited;
        }
    }
}
