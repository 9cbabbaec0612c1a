/*
 * Refreshes the welcome page's data, which is split into three parts. The recent-play list is
 * loaded from storage, reduced to files that still exist and filled in with library metadata. The
 * bangumi list is fetched for the selected season while a loading flag is raised. Each refresh
 * resets the collection it owns and recomputes the matching visibility flag.
 */
using Zensatec.Configuration;
using Zensatec.Cache;
using Zensatec.Cache.Entity;
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using Zensatec.Entity.Model;
using PeldeRen.Client.Pages;
using PeldeRen.Client.Pages.Homepage;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Client.Login;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PeldeRen.Client.Pages
{
	/// <summary>
	/// WelcomeViewModel
	/// </summary>
	public partial class WelcomeViewModel : InjectedNotifyPropertyChanged
	{
		private async Task RefreshRecentPlayList()
		{
			IList<RecentPlayEntity> recentItems;
			// With saving turned off, an empty list is used, so the collection ends up empty and
			// the last-play panel hides.
			if (GlobalConfig.Appearance.Config.SaveRecentPlay)
			{
				recentItems = await RecentPlayAccessor.GetRecentPlayList();
			}
			else
			{
				recentItems = new List<RecentPlayEntity>(0);
			}
			// Entries whose file is gone are dropped, the order is reversed and eight are kept.
			// For example, 12 entries with 10 existing files yields those 10 reversed, trimmed to
			// 8.
			RecentPlayCollection = new ObservableCollection<RecentPlayViewObject>(
				from rp in recentItems.Where(
					rp => File.Exists(rp.FilePath))
                                .Reverse()
                                .Take(8)
				select CreateRecentPlayViewObject(rp));
			foreach (var viewObject in RecentPlayCollection)
			{
				// Without a library match, the view object keeps its own image and name. The
				// two-line title is set only when both anime and episode titles are non-blank.
				var item = await LibraryManager.FindVideoFileByPath(viewObject.FilePath);
				if (item == null)
				{
					continue;
				}
				viewObject.ImageFilePath = item.ImageFilePath;
				if (string.IsNullOrWhiteSpace(item.AnimeTitle) || string.IsNullOrWhiteSpace(item.EpisodeTitle))
				{
					continue;
				}
				viewObject.FileName = item.AnimeTitle + Environment.NewLine + item.EpisodeTitle;
			}
			IsLastPlayVisible = RecentPlayCollection.Any();
		}
		public async Task RemoveRecentPlayCollectionItem(RecentPlayViewObject viewObject)
		{
			// The entry is removed from storage first, then from the displayed collection.
			await RecentPlayAccessor.RemoveRecentPlay(viewObject.FilePath);
			RecentPlayCollection.Remove(viewObject);
			IsLastPlayVisible = RecentPlayCollection.Any();
		}
		public async Task RefreshPopularTorrentList()
		{
            PopularTorrentCollection = new ObservableCollection<PopularTorrentViewObject>();
            IsPopularTorrentsVisible = PopularTorrentCollection.Any();
        }
		
		public async Task RefreshBangumiList()
		{
			try
			{
				IsLoadingBangumiList = true;
				// No selection, or the initial season, means the current season's list.
				if (SelectedBangumiSeason == initialSeason || SelectedBangumiSeason == null)
				{
					BangumiOfDays = await UserManager.GetShinBangumiList();
				}
				else
				{
					BangumiOfDays = await UserManager.GetSeasonBangumiList(SelectedBangumiSeason.year, SelectedBangumiSeason.month);
				}
				// A null result becomes an empty array.
				BangumiOfDays = BangumiOfDays ?? new BangumiIntro[] { };
			}
			catch (Exception ex)
			{
				// Errors are only logged, and the finally block always clears the loading flag.
				// RefreshBangumiOfCurrent still runs with whatever BangumiOfDays holds.
				Logger.Warning(ex);
			}
			finally
			{
				IsLoadingBangumiList = false;
			}
			RefreshBangumiOfCurrent(true);
		}

		public async void ShowLoginWindow()
		{
			new LoginWindow().ShowDialogEx();
		}
	}
}
