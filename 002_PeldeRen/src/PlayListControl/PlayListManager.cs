/*
 * Keeps an in-memory list of media file paths in step with a stored playlist reached through the
 * injected accessor. It also picks the next or previous file according to a loop mode that is
 * saved in the video configuration. Adding, removing and clearing update both the observable
 * collection and the store, and adding and clearing block until the store call finishes.
 * Navigation drops files that no longer exist on disk from both places and retries until it finds
 * an existing file or the list runs out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Zensatec.Cache.Accessor;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Torlatro.Injection;

namespace PlayListControl
{
    internal class PlayListManager : GeneralInjected, IPlayListManager
    {
        [Inject]
        public IPlayListAccessor PlayListAccessor { get; set; }
        [Inject]
        public IFrameHelperManager FrameHelper { get; set; }

        private ObservableCollection<string> playList;

        private LoopMode loopMode;

        public PlayListManager()
        {
            // Blocks until the stored list is read. Assigning LoopMode goes through its setter, so
            // construction also writes and saves the configuration.
            PlayList = new ObservableCollection<string>(PlayListAccessor.ReadPlayList().Result);
            LoopMode = (LoopMode)GlobalConfig.Video.Config.LoopMode;
        }

        /// <summary>
        ///     播放列表
        /// </summary>
        public ObservableCollection<string> PlayList
        {
            get => playList;
            private set => playList = value;
        }

        public bool AddFile(string file)
        {
            // Duplicates are matched ignoring case under the current culture, so "A.mp4" and
            // "a.mp4" count as one file; a duplicate returns false and never reaches the store.
            if (PlayList.Any(f => f.Equals(file, StringComparison.CurrentCultureIgnoreCase)))
                return false;
            PlayList.Add(file);
            PlayListAccessor.AddToPlayList(file).Wait();
            return true;
        }

        public async Task RemoveFile(string file)
        {
            // The store is updated before memory; the collection's Remove compares strings with
            // case sensitivity.
            await PlayListAccessor.RemoveFromPlayList(file);
            PlayList.Remove(file);
        }

        /// <summary>
        ///     重置播放列表
        /// </summary>
        public async Task ResetPlayList(string[] files)
        {
            // Keeps supported media but drops numbered split parts: "film.split-cd1.mkv" contains
            // ".split" and "-cd1." matches, so it is excluded, while "film-cd1.mkv" is kept.
            var files1 = files.Where(allFile => FrameHelper.IsMediaFileSupported(allFile) && !(allFile.Contains(".split")
                && Regex.IsMatch(Path.GetFileName(allFile), string.Join(string.Empty, @"(-|\.|_|\s|^)cd-?[1-9][0-9]?(\.|\s|_|-|$)"))));
            PlayList = new ObservableCollection<string>(files1);
            // The store is emptied before the filtered files are written back one at a time on a
            // worker thread.
            await Task.Run(() => PlayListAccessor.ClearPlayList());
            await Task.Run(() =>
            {
                files1.ToList()
                    .ForEach(file =>
                    {
                        PlayListAccessor.AddToPlayList(file).Wait();
                    });
            });
        }

        public async Task<string> GetNextItem(string currentFile)
        {
            if (!PlayList.Any()) return null;
            var index = PlayList.IndexOf(currentFile);

            switch (LoopMode)
            {
                case LoopMode.Random:
                    // A fresh generator is seeded on each call, and the pick can be the current
                    // file again.
                    index = new Random(Environment.TickCount).Next(0, PlayList.Count);
                    break;
                default:
                    // A current file that is not in the list (index -1) starts at 0 and then
                    // advances, so with three items it yields index 1. At the last item, ListLoop
                    // wraps to 0 and the other modes return null.
                    if (index < 0)
                        index = 0;
                    if (index != PlayList.Count - 1)
                        index++;
                    else if (LoopMode == LoopMode.ListLoop)
                        index = 0;
                    else
                        return null;
                    break;
            }

            var file = PlayList[index];
            if (File.Exists(file))
                return file;
            // The missing file is removed first and the search repeats from the current file;
            // each missing file is dropped as the search goes on.
            await RemoveFile(file);
            return await GetNextItem(currentFile);
        }

        public async Task<string> GetPreviousItem(string currentFile)
        {
            if (!PlayList.Any()) return null;
            var index = PlayList.IndexOf(currentFile);

            switch (LoopMode)
            {
                case LoopMode.Random:
                    index = new Random(Environment.TickCount).Next(0, PlayList.Count);
                    break;
                default:
                    // At the first item the current file comes back without a disk check; there is
                    // no wrap to the end.
                    if (index == 0)
                        return currentFile;
                    if (index > 0)
                        index--;
                    else
                        index = 0;
                    break;
            }

            var file = PlayList[index];
            if (File.Exists(file))
                return file;
            // As with GetNextItem, the missing file is removed before the search repeats.
            await RemoveFile(file);
            return await GetPreviousItem(currentFile);
        }

        public void ClearPlayList()
        {
            PlayList.Clear();
            PlayListAccessor.ClearPlayList().Wait();
        }

        public LoopMode LoopMode
        {
            get => loopMode;
            set
            {
                // Every assignment saves the video configuration at once.
                loopMode = value;
                GlobalConfig.Video.Config.LoopMode = (int)loopMode;
                GlobalConfig.Video.Save();
            }
        }
    }
}
