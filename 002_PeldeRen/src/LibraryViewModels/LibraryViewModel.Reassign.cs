/*
 * Rematches a library video file to an anime episode, using automatic match results or a selection
 * dialog. The file is checked on disk first, then MatchManager is queried unless manual mode was
 * requested. No result opens the chooser without candidates, several results open it with them,
 * and a single result is accepted and recorded at once. A chosen match is copied onto the file,
 * the library is saved, and the grouping and collection view are updated.
 */
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using PeldeRen.Client.AppWindow;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Zensatec.Entity.ServiceEntity;

namespace LibraryViewModels
{
    internal partial class LibraryViewModel : Torlatro.Injection.ModernUI.InjectedNotifyPropertyChanged
    {
        public async Task ReassignAllFile(IEnumerable<VideoFile> videoFiles, bool manually = false)
        {
            {
            // Only the first element of the sequence is matched.
            var file = videoFiles.First();
            if (!File.Exists(file.Path))
            {
                await new MessageBoxEvent("文件不存在" + file.Path, "无法重新匹配", System.Windows.MessageBoxButton.OK).Invoke();
                return;
            }
            List<MatchResult> matchResults = new List<MatchResult>();
            FileInformation fileInfo = new FileInformation { FilePath = file.Path };

            // In manual mode the query is skipped, so the empty list sends control to the chooser.
            if (!manually)
            try {
                matchResults = await MatchManager.GetMatches(
                    fileInfo,
                    false,
                    true, ServiceForceMatchMode.All, false);
            }
            catch (Exception ex) { Logger.Warning(ex); }
            MatchResult matchresult = null;
            if (!matchResults.Any() || matchResults[0] == null)
            {
                var wind = new ChooseMatchWindowViewModel(null, fileInfo, !manually);
                new ChooseMatchWindow(wind).ShowDialogEx();
                matchresult = wind.Result;
            }
            else if (matchResults.Count > 1)
            {
                var wind = new ChooseMatchWindowViewModel(matchResults, fileInfo, false);
                new ChooseMatchWindow(wind).ShowDialogEx();
                matchresult = wind.Result;
            }
            else
            {
                matchresult = matchResults[0];
                // Only this branch records the match through MatchManager here.
                await MatchManager.AddOrUpdateMatch(matchresult, fileInfo, false);
            }
            // A null result, such as a closed chooser, leaves the file unchanged.
            if (matchresult != null)
            {
                file.AnimeId = matchresult.GetAnimeId();
                file.AnimeTitle = matchresult.AnimeTitle;
                file.EpisodeId = long.Parse(matchresult.EpisodeId);
                file.EpisodeTitle = matchresult.EpisodeTitle;
                await LibraryManager.Save();
                // Regrouping and refreshing make the view show the new title.
                AddToGroupings(new[] { file });
                GetCollectionView().Refresh();
                    }
            }
        }
    }
}
