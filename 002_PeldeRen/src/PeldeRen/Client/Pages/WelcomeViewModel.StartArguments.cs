/*
 * Routes startup arguments, which are file paths or a URL, to the right loader. A single argument
 * that matches a scheme prefix or one of the resource-defined prefixes becomes a pending URL. That
 * URL is handed to the event hub once the download center view model has been obtained. Otherwise,
 * a first argument with one of two other prefixes is loaded directly, with any supported comment
 * files after it. The remaining case sorts arguments into media and comment paths, rebuilds the
 * playlist, and loads one media item followed by the comment files.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Torlatro.DownloadCenter;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using FirstFloor.ModernUI.Windows.Navigation;
using Torlatro.DmEngine;
using Torlatro.Injection.ModernUI;
using Zensatec.ClientModel;

namespace PeldeRen.Client.Pages
{
    public partial class WelcomeViewModel : InjectedNotifyPropertyChanged
    {
        protected async Task OnStartAsync(LoadEvent arg)
        {
            // An empty argument list ends here. Each later branch that handles the input returns,
            // so later branches only see arguments the earlier ones passed over.
            if (!arg.FilesOrUrl.Any())
            {
                return;
            }
            if (arg.FilesOrUrl.Length == 1)
            {
                string pendingUrl = null;
                // Double quotes are trimmed from both ends before any prefix test.
                var url = arg.FilesOrUrl[0].Trim('"');
                if (url.StartsWith("acplay://"))
                {
                    if (url.StartsWith("acplay", StringComparison.CurrentCultureIgnoreCase))
                    {
                        pendingUrl = url.ToLower().Substring("acplay://".Length);
                    }
                }
                else if (url.StartsWith(Resources2.StringResources.GetString(73810)))
                {
                    // This prefix is prepended to the argument here, while an argument that
                    // already starts with it is passed on unchanged below.
                    pendingUrl = Resources2.StringResources.GetString(5902) + url;
                }
                else if (url.StartsWith(Resources2.StringResources.GetString(5902)))
                {
                    pendingUrl = url;
                }
                if (pendingUrl != null)
                {
                    // The view model is obtained on a thread-pool thread and awaited before the
                    // load event is enqueued.
                    await Task.Run(() => GetDownloadCenterViewModel());
                    await EventHub.Enqueue(TagEvents.EvtLoadFentaRo, pendingUrl);
                    return;
                }
            }
            if (arg.FilesOrUrl.Any())
            {
                var firstFile = arg.FilesOrUrl[0].Trim('"');
                if (firstFile.StartsWith(Resources2.StringResources.GetString(65074), StringComparison.InvariantCultureIgnoreCase)
                    || firstFile.StartsWith(Resources2.StringResources.GetString(73822), StringComparison.InvariantCultureIgnoreCase))
                {
                    await FrameHelperManager.LoadFile(firstFile);
                    // Only the first argument is loaded as the main file. Later arguments that
                    // fail the comment-file support check are skipped without notice.
                    foreach (var name in arg.FilesOrUrl.Skip(1).ToArray())
                    {
                        var commentFile = name.Trim('"');
                        if (FrameHelperManager.IsCommentFileSupported(commentFile))
                        {
                            await LoadManager.LoadLocalCommentFileAsync(commentFile);
                        }
                    }
                    return;
                }
            }
            var itemNames = arg.FilesOrUrl.Where(IsMediaPath).ToArray();
            var candidateFiles = arg.FilesOrUrl.Where(IsCommentPath).ToArray();
            // LoadIndex must be a valid index into FilesOrUrl, or this line throws.
            var currentFile = arg.FilesOrUrl[arg.LoadIndex];
            if (itemNames.Any())
            {
                await PlayListManager.ResetPlayList(itemNames);
                // If LoadIndex points at something other than a media path, the first media path
                // is loaded instead.
                if (itemNames.Contains(currentFile))
                {
                    await FrameHelperManager.LoadFile(currentFile);
                }
                else
                {
                    await FrameHelperManager.LoadFile(itemNames[0]);
                }
                // Comment paths load only after the media item. When there is no media at all,
                // they load on their own.
                foreach (var file in candidateFiles)
                {
                    await LoadManager.LoadLocalCommentFileAsync(file);
                }
            }
            else if (candidateFiles.Any())
            {
                foreach (var file in candidateFiles)
                {
                    await LoadManager.LoadLocalCommentFileAsync(file);
                }
            }
        }
    }
}
