using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Windows.Controls;
using Torlatro.Injection;
using Torlatro.Log;
using Zensatec.ClientModel;

namespace FrameNavigation
{
    /// <summary>
    /// The main window's page frame. A page opened through Navigate finds its parameter under the
    /// id in its URL fragment; what it hands back through NavigateBack goes to the caller's onReturn.
    /// </summary>
    internal class FrameHelperManager : GeneralInjected, IFrameHelperManager
    {
        private readonly Dictionary<int, KeyValuePair<object, Action<object>>> pages = new Dictionary<int, KeyValuePair<object, Action<object>>>();

        private int lastPageId;

        [Inject]
        public ILoadManager LoadManager { get; set; }

        [Inject]
        public IContext Context { get; set; }

        public FrameworkElement HomeFrame { get; set; }

        public KeyEventHandler HostKeyDown { get; set; }

        public Func<string, bool> IsMediaFileSupported { get; set; }

        public Func<string, bool> IsCommentFileSupported { get; set; }

        public Func<string, bool> IsSubtitleFileSupported { get; set; }

        public async Task<bool> LoadFile(string pathOrUrl)
        {
            if (IsCommentFileSupported?.Invoke(pathOrUrl) == true)
            {
                await LoadManager.LoadLocalCommentFileAsync(pathOrUrl);
                return true;
            }
            if (IsSubtitleFileSupported?.Invoke(pathOrUrl) == true)
            {
                await LoadManager.LoadSubtitleFile(pathOrUrl);
                return true;
            }
            if (Uri.TryCreate(pathOrUrl, UriKind.Absolute, out var uri) && !uri.IsFile)
            {
                // An address is told to the context first: the big screen opens only what it holds.
                Context.CurrentUri = uri;
            }
            else if (IsMediaFileSupported?.Invoke(pathOrUrl) != true)
            {
                return false;
            }
            // The loading window loads the file, opens the player and waits until it plays.
            return new PeldeRen.Client.AppWindow.LoadingWindow(pathOrUrl).ShowDialogEx() == true;
        }

        public void Navigate(string pageUrl, object parameter = null, Action<object> onReturn = null)
        {
            int id;
            lock (pages)
            {
                id = ++lastPageId;
                pages[id] = new KeyValuePair<object, Action<object>>(parameter, onReturn);
            }
            try
            {
                NavigationCommands.GoToPage.Execute(pageUrl + "#" + id, HomeFrame);
            }
            catch (Exception e)
            {
                // A page that cannot be loaded leaves the frame where it was.
                Logger.Warning(e, nameof(FrameHelperManager), pageUrl);
            }
        }

        public T GetPageParameter<T>(int id, bool remove)
        {
            lock (pages)
            {
                if (!pages.TryGetValue(id, out var page))
                {
                    return default(T);
                }
                if (remove)
                {
                    pages.Remove(id);
                }
                return page.Key is T parameter ? parameter : default(T);
            }
        }

        public void NavigateBack(int id, object returnValue, bool goBack)
        {
            KeyValuePair<object, Action<object>> page;
            bool found;
            lock (pages)
            {
                found = pages.TryGetValue(id, out page);
                pages.Remove(id);
            }
            if (found)
            {
                page.Value?.Invoke(returnValue);
            }
            if (goBack)
            {
                NavigationCommands.BrowseBack.Execute(null, HomeFrame);
            }
        }

        /// <summary>
        /// "//name" follows the main window's title link of that name.
        /// </summary>
        public async Task NavigateTo(string link)
        {
            var window = Application.Current?.MainWindow as ModernWindow;
            var name = link.TrimStart('/');
            var titleLink = window?.TitleLinks?.FirstOrDefault(l => l.DisplayName == name);
            if (titleLink == null)
            {
                Logger.Info("No title link " + link);
                return;
            }
            NavigationCommands.GoToPage.Execute(titleLink, window);
        }
    }
}
