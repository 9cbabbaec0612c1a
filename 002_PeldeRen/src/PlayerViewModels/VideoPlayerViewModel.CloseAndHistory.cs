/*
 * Pauses or closes playback depending on the caller, records a finished normal match in the user's
 * play history and optionally imports the current file into the library, and applies playback rate
 * and volume changes.
 */
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Player;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using System;
using System.Threading.Tasks;
using System.Windows;
using Zensatec.Download;
using PeldeRen.Client.Player;
using Zensatec.Configuration;
using LibraryViewModels;

namespace PlayerViewModels
{
    internal partial class VideoPlayerViewModel : InjectedNotifyPropertyChanged, IDisposable, IVideoPlayerViewModel {
		private async void CloseVideo(object from)
		{
			// While the player is pausable, closing only pauses the player and the story animation
			// and returns, so StopVideo never runs.
			if (mediaPlayer.Pausable) {
				if (mediaPlayer.Status == MediaStatus.Playing)
					mediaPlayer.Pause();
				story.Pause();
				return;
			}

			// Only these two resource strings trigger a stop: the first asks for confirmation
			// first, the second stops at once, and any other value does nothing.
			if (from?.ToString() == Resources2.StringResources.GetString(72294)) {
				var sendEvent = new MessageBoxEvent("关闭视频", "是否继续关闭操作？", MessageBoxButton.YesNo);
				await sendEvent.Invoke();
				if (sendEvent.MessageBoxResult == MessageBoxResult.Yes)
					StopVideo();
			}
			else if (from?.ToString() == Resources2.StringResources.GetString(72272)) {
				StopVideo();
			}
		}
		private async Task SetValue(float shift)
		{
			ApplyPlaybackRate(shift);
		}
		private async Task UpdatePlayHistory()
		{
			if (context.CurrentMatch != null && context.CurrentMatch.IsNormalMatch())
			{
				try
				{
					// int.Parse throws on a non-numeric EpisodeId; the catch logs a warning so the
					// library import below still runs.
					await userManager.AddPlayHistory(int.Parse(context.CurrentMatch.EpisodeId));
				}
				catch (Exception e)
				{
					Logger.Warning(e, "当前资源未能保存至历史记录");
				}
			}

			if (context.CurrentUri != null && (GlobalConfig.Library.Config.AutoAddToLibrary))
			{
				var aniLib = InjectionContext.GetObject<LibraryViewModel>();
				// Refreshes the library before importing the current file's path.
				await aniLib.RefreshAsync();
				await aniLib.ImportFilesAsync(new string[] { context.CurrentFile.FilePath });
			}
		}
		private async Task ChangeVolume(int Volume2)
		{
			Volume = Volume2;
			// Publishes the new VolumeText on the event hub under a resource-string key after the
			// volume is set.
			await EventHub.Enqueue(Resources2.StringResources.GetString(20082), VolumeText);
		}
	}
}
